/*
 * Keeps the player's account and current-role data for the session in a single component that
 * survives scene loads. Each request sends a Hashtable keyed by "messageType" through
 * SydanoClient, and the matching response handler passes the returned table to
 * TryRetrieveAccountRoleData. That method sends each section to accountInfo, MailManager or
 * GuildManager. Once a current role is set, Update ticks its stamina, bp and ap timers every
 * frame. Account and role callbacks fire only when InvokeCallbackOnAccountUpdated or
 * InvokeCallbackOnRoleUpdated is called; the retrieve path here calls neither. DisplayGUI draws a
 * debug panel over the right half of the screen.
 */
using System;
using System.Collections;

using UnityEngine;

public class PlayerAccountManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. OnDestroy clears it only while it still points at this object, so destroying
    /// an older component cannot wipe a newer one's registration.
    /// </summary>
    private static PlayerAccountManager _instance = null;
    public static PlayerAccountManager Instance
    {
        get { return _instance; }
    }

    /// <summary>
    /// Start sets this to true; nothing in this class reads it.
    /// </summary>
    public bool AutoSelectWarr { get; set; }
    public bool StartByUI { get; set; }
    /// <summary>
    /// ResetManager replaces this object rather than clearing it. TryRetrieveAccountRoleData writes
    /// to it through Instance, not through this.
    /// </summary>
    public AccountInfo accountInfo = new AccountInfo();

    /// <summary>
    /// Multicast delegates. Registering the same callback twice makes it run twice, and each
    /// Deregister call removes one occurrence.
    /// </summary>
    private Action callbackOnAccountUpdated;
    private Action callbackOnRoleUpdated;

    // Use this for initialization
    void Start()
    {
        AutoSelectWarr = true;
    }

    public void ResetManager()
    {
        accountInfo = new AccountInfo();
    }

    void Awake()
    {
        _instance = this;
        // Keeps the manager, and the account data it holds, alive across scene changes.
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        callbackOnAccountUpdated = null;
        callbackOnRoleUpdated = null;
        if (accountInfo != null)
        {
            accountInfo.Destroy();
        }
        if (_instance == this)
        {
            _instance = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // While no current role is set, the timers are skipped.
        if (accountInfo.curRoleInfo != null)
        {
            accountInfo.curRoleInfo.stamina.timer.UpdateTimer();
            accountInfo.curRoleInfo.bp.timer.UpdateTimer();
            accountInfo.curRoleInfo.ap.timer.UpdateTimer();
        }
    }

    /// <summary>
    /// Nested logger that tags messages with "PlayerAccountManager"; the Logger.Debug calls in this
    /// class use it.
    /// </summary>
    private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("PlayerAccountManager");
        }
    }

    public void Init()
    {
        Logger.Debug("initializing player account");
    }

    public void RegisterCallbackOnAccountUpdated(Action callback)
    {
        callbackOnAccountUpdated += callback;
    }

    public void DeregisterCallbackOnAccountUpdated(Action callback)
    {
        callbackOnAccountUpdated -= callback;
    }

    public void InvokeCallbackOnAccountUpdated()
    {
        // Invoking a delegate that has no subscribers throws, so the null check is needed.
        if (callbackOnAccountUpdated != null)
            callbackOnAccountUpdated();
    }

    public void RegisterCallbackOnRoleUpdated(Action callback)
    {
        callbackOnRoleUpdated += callback;
    }

    public void DeregisterCallbackOnRoleUpdated(Action callback)
    {
        callbackOnRoleUpdated -= callback;
    }

    public void InvokeCallbackOnRoleUpdated()
    {
        if (callbackOnRoleUpdated != null)
            callbackOnRoleUpdated();
    }

    /// <summary>
    /// Each section is optional. "user_profile" may hold "game_info" for the account, "mail" with
    /// an "inbox" table, and "guild" with "apply_info" and "guild_info". "role_profile" goes to the
    /// current role. Once a section key is present, its nested tables are indexed directly.
    /// </summary>
    public void TryRetrieveAccountRoleData(Hashtable table)
    {
        if (table.ContainsKey("user_profile"))
        {
            var user_profile_info = table["user_profile"] as Hashtable;

            if (user_profile_info.ContainsKey("game_info"))
            {
                var new_account_info = user_profile_info["game_info"] as Hashtable;
                // Writes through Instance, the registered manager, not necessarily this component.
                Instance.accountInfo.Retrieve(new_account_info);
            }

            if (user_profile_info.ContainsKey("mail"))
            {
                var new_mail_info = (user_profile_info["mail"] as Hashtable)["inbox"] as Hashtable;
                MailManager.Instance.AddMails(new_mail_info, false);
            }

            if (user_profile_info.ContainsKey("guild"))
            {
                var new_guild_info = (user_profile_info["guild"] as Hashtable)["apply_info"] as Hashtable;
                GuildManager.Instance.UpdateApplys(new_guild_info);

                var new_guild_info_ht = (user_profile_info["guild"] as Hashtable)["guild_info"] as Hashtable;
                GuildManager.Instance.UpdateGuildHT(new_guild_info_ht);
            }
        }

        if (table.ContainsKey("role_profile"))
        {
            var new_role_info = table["role_profile"] as Hashtable;
            // Writes into the existing curRoleInfo object, so a current role must already be set
            // when this key arrives.
            Instance.accountInfo.curRoleInfo.Retrieve(new_role_info);
        }
    }

    public void RequestAccountInfo()
    {
        Hashtable sendTable = new Hashtable();
        sendTable.Add("messageType", "account.get_user_info");

        SydanoClient.Instance().SendBnMessage(sendTable, OnResponseAccountInfo);
    }

    void OnResponseAccountInfo(BnMessage msg)
    {
        // Logs the raw payload before checking for success.
        Logger.Debug("Receiving account info: " + msg.RecvPayload);

        if (msg.IsMessageSuccess())
        {
            var payload_table = msg.GetRecvReturnData();
            TryRetrieveAccountRoleData(payload_table);

            // Runs only after a successful account fetch, and only after its data has been
            // applied, so plugins and chat start with the account already loaded.
            PluginManager.Instance.InitPluginAfterLogin();

            SydanoChat.Instance().StartChatService();
        }
        else
        {
            var errCode = msg.ErrorCode;
            // Failure shows a retry-only error box and passes the message along with the code.
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode, UIMessageBoxManager.CGSErrorType.RETRY_ONLY, msg);
        }
    }

    public void RequestRoleInfo()
    {
        Hashtable sendTable = new Hashtable();
        sendTable.Add("messageType", "account.get_role_info");

        SydanoClient.Instance().SendBnMessage(sendTable, OnResponseRoleInfo);
    }

    void OnResponseRoleInfo(BnMessage msg)
    {
        // Uses AppLogger instead of the class's own logger.
        LoggerSingleton<AppLogger>.Info("Receiving role info: " + msg.RecvPayload);

        if (msg.IsMessageSuccess())
        {
            var payload_table = msg.GetRecvReturnData();
            TryRetrieveAccountRoleData(payload_table);
        }
        else
        {
            var errCode = msg.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode, UIMessageBoxManager.CGSErrorType.RETRY_ONLY, msg);
        }
    }

    /// <summary>
    /// Backing text for the debug stamina field. int.Parse reads it on each click of "change", so
    /// the text must parse as an int.
    /// </summary>
    string cheatStamina = "100";
    private void RequestCheatStamina(int count)
    {
        Hashtable sendTable = new Hashtable();
        sendTable.Add("messageType", "test.change_stamina");
        sendTable.Add("num", count);

        SydanoClient.Instance().SendBnMessage(sendTable, OnResponseCheatStamina);
    }

    void OnResponseCheatStamina(BnMessage msg)
    {
        if (msg.IsMessageSuccess())
        {
            Logger.Debug("receiving cheat stamina: " + msg.RecvPayload);

            // Reads the whole payload hash rather than the return data the other handlers use. A
            // failed reply is not reported.
            Hashtable payload_table = msg.GetRecvPayloadHash();
            TryRetrieveAccountRoleData(payload_table);
        }
    }

    private void RequestDeleteAccount()
    {
        Hashtable sendTable = new Hashtable();
        sendTable.Add("messageType", "account.delete_user");

        SydanoClient.Instance().SendBnMessage(sendTable, OnResponseDeleteAccount);
    }

    void OnResponseDeleteAccount(BnMessage msg)
    {
        if (msg.IsMessageSuccess())
        {
            Logger.Debug("receiving delete account: " + msg.RecvPayload);

            // On success, only the account data is cleared. The error box on failure is OK-only
            // and is not given the message.
            accountInfo.Destroy();
        }
        else
        {
            var errCode = msg.ErrorCode;
            UIMessageBoxManager.Instance.ShowCGSErrorMessageBox(errCode, UIMessageBoxManager.CGSErrorType.OK_ONLY);
        }
    }

    #region info gui
    Vector2 scrollPosition;
    /// <summary>
    /// Static, so it is shared by every instance. Each LogGUI call appends one line, and nothing
    /// here clears it.
    /// </summary>
    static string logStr;
    bool showGUI; 

    public static void LogGUI(string msg)
    {
        logStr += msg + "\n";
    }

    /// <summary>
    /// GUILayout calls only work while a GUI event is being handled, so callers must invoke this
    /// from OnGUI. Every early return first closes the groups it opened, because unbalanced Begin
    /// and End calls break the layout.
    /// </summary>
    public void DisplayGUI()
    {
        GUILayout.BeginArea(new Rect(Screen.width / 2, 0, Screen.width / 2, Screen.height));

        if (GUILayout.Button("player info " + (showGUI ? "hide" : "show"), GUILayout.Width(150), GUILayout.Height(50)))
        {
            showGUI = !showGUI;
        }

        if (!showGUI)
        {
            GUILayout.EndArea();
            return;
        }

        GUILayout.BeginHorizontal();
        {
            GUILayout.Label(" role: " + accountInfo.curRoleType);
            // Without a valid account, the panel shows only the create button and the log, then
            // returns. Init only writes a debug line.
            if (accountInfo.Valid == true)
            {
                if (GUILayout.Button("delete account", GUILayout.Height(50)))
                {
                    RequestDeleteAccount();
                }
            }
            else
            {
                if (GUILayout.Button("create account", GUILayout.Height(50)))
                {
                    Init();
                }
                // The horizontal group is closed here because the early return below skips the
                // EndHorizontal after this block.
                GUILayout.EndHorizontal();
                
                scrollPosition = GUILayout.BeginScrollView(scrollPosition);
                GUILayout.Label(logStr);
                GUILayout.EndScrollView();

                GUILayout.EndArea();
                return;
            }
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginVertical();
        {
            GUILayout.BeginHorizontal();
            {
                if (accountInfo.roleInfoDict != null)
                {
                    if (accountInfo.curRoleInfo == null)
                    {
                        // With no current role, one button is drawn per known role. Clicking a
                        // button sets curRoleType and then asks the server for that role's info.
                        foreach (var role in accountInfo.roleInfoDict.Values)
                        {
                            var label = RoleInfo.ConvertRoleTypeFromEnumToStr(role.roleType);
                            if (GUILayout.Button(label, GUILayout.Height(50)))
                            {
                                accountInfo.curRoleType = role.roleType;
                                RequestRoleInfo();
                            }
                        }
                    }
                    else
                    {
                        if (accountInfo.curRoleInfo.Valid == true)
                        {
                            GUILayout.Label("role energy: " + accountInfo.curRoleInfo.stamina.curCount + "/" + accountInfo.curRoleInfo.stamina.maxCount);
                            if (accountInfo.curRoleInfo.stamina.timer.IsValid)
                            {
                                GUILayout.Label("next restore remaining time: " + accountInfo.curRoleInfo.stamina.timer.TimeLeft);
                            }
                        }
                    }
                }
            }
            GUILayout.EndHorizontal();

            // The stamina cheat row is shown only once a valid current role exists.
            if (accountInfo.roleInfoDict != null && accountInfo.curRoleInfo != null && accountInfo.curRoleInfo.Valid == true)
            {
                GUILayout.BeginHorizontal();
                {
                    cheatStamina = GUILayout.TextField(cheatStamina, GUILayout.Height(50));
                    if (GUILayout.Button("change", GUILayout.Height(50)))
                    {
                        RequestCheatStamina(int.Parse(cheatStamina));
                    }
                }
                GUILayout.EndHorizontal();
            }

            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            GUILayout.Label(logStr);
            GUILayout.EndScrollView();
        }
        GUILayout.EndVertical();

        GUILayout.EndArea();
    }
    #endregion
}
