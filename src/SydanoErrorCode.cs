/*
 * Integer codes shared by the login, HTTP and state code. 0 means no error, and 200, 412, 500 and
 * 501 match the HTTP status codes with the same meaning.
 */
using UnityEngine;

public class SydanoErrorCode
{
    public const int GENERAL_NO_ERROR = 0;
    public const int GENERAL_SUCCESS = 200;
    public const int GENERAL_SYSTEM_ERROR = 500;
    public const int GENERAL_PRECONDITION_FAILED = 412;
    public const int GENERAL_TYPE_NOT_IMPELEMT = 501;
    public const int GENERAL_SYDANO_FATAL_ERROR = 5000;

    //////////////////////////////////////////
    // 620-640 UI Interruption Error Code ////
    ///////////////////////////////////////////////
    public const int INTERRUPTION_RELOGIN = 620;
    public const int INTERRUPTION_LOGOUT = 621;
    public const int INTERRUPTION_BIND_EMAIL = 622;
    public const int INTERRUPTION_BIND_FACEBOOK = 623;
    public const int INTERRUPTION_RESELECT_SERVER = 624;

    public const int INTERNAL_CONNECTING_FAILED = 601;
    public const int INTERNAL_NETWORK_DISCONNECTED = 602;
    /// <summary>
    /// SydanoHttplib reports this code as the info string of a timed-out request.
    /// </summary>
    public const int INTERNAL_LOGIN_REQUEST_TIME_OUT = 604;
    public const int INTERNAL_LOGIN_SNS_FACEBOOK_FAILED = 605;
    public const int INTERNAL_LOGIN_CONNECTING_FAILED = 607;
    public const int INTERNAL_BIND_LOGIN_SNS_FACEBOOK_FAILED = 606;
    public const int LOGIN_AUTO_LOGIN_FAILED = 405;
    public const int LOGIN_EMAIL_ADDRESS_NOT_VALID = 406;
    public const int LOGIN_GUEST_NOT_REGISTER = 430;
    public const int LOGIN_GUEST_ALREADY_REGISTERED = 432;
    public const int LOGIN_EMAIL_NOT_REGISTER = 440;
    public const int LOGIN_EMAIL_PASSWORD_ERROR = 441;
    public const int BIND_EMAIL_EMAIL_ALREADY_BIND = 442;
    public const int BIND_EMAIL_BIND_TO_SESSION_NOT_EXISTED = 443;
    public const int BIND_EMAIL_ACCOUNT_ALREADY_BIND = 444;
    public const int LOGIN_EMAIL_ALREADY_REGISTERED = 445;

    // SNS Login
    public const int LOGIN_SNS_NOT_REGISTER = 450;
    public const int BIND_SNS_SNS_ALREADY_BIND = 451;
    public const int BIND_SNS_BIND_TO_SESSION_NOT_EXISTED = 452;
    public const int BIND_SNS_ACCOUNT_ALREADY_BIND = 453;
    public const int LOGIN_SNS_ALREADY_REGISTERED = 454;
    /// <summary>
    /// Codes are not grouped by value: 644 sits among the 4xx login codes, and 606 follows 607
    /// above.
    /// </summary>
    public const int LOGIN_SELECT_SERVER_FAILED = 644;

    //Message
    public const int MESSAGE_TIME_OUT = 641;
    public const int MESSAGE_SEND_STOP_BY_STATE = 642;
    public const int MESSAGE_UNKNOWN_TYPE = 643;
}
