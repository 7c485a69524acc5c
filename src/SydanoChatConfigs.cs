/*
 * Holds per-environment chat server host and port values as mutable static fields, plus the fixed
 * guild room name that SydanoChatUtils.GetChatRoom compares against.
 */
using UnityEngine;

public class SydanoChatConfigs
{
	public static string SydaNoChatHostLocalDev = "dev1.chat.example";
	public static int SydaNoChatPortLocalDev = 8170;
	
    public static string SydaNoChatHostLocalQa1 = "qa1.chat.example";
    public static int SydaNoChatPortLocalQa1 = 8170;

    public static string SydaNoChatHostLocalQa2 = "qa2.chat.example";
    public static int SydaNoChatPortLocalQa2 = 8170;
	
	
	
    public static string SydaNoChatHostDataDev = "10.5.4.152";
    public static int SydaNoChatPortDataDev = 8170;
	
    public static string SydaNoChatHostStageCN = "stage-cn.chat.example";
    public static int SydaNoChatPortStageCN = 8170;
	
	
	public static string SydaNoChatHostStageUS = "stage-us.chat.example";
    public static int SydaNoChatPortStageUS = 8170;
	
    public static string SydaNoChatHostSubmission = "submission.chat.example";
    public static int SydaNoChatPortSubmission = 8170;
	
	/// <summary>
	/// The default host starts empty and the default port starts at zero, since an int field
	/// without an initializer is zero.
	/// </summary>
	public static string SydaNoChatHostDefault = string.Empty;
	public static int SydaNoChatPortDefault;

    /// <summary>
    /// Always returns the same constant; GetChatRoom treats a room with exactly this name as the
    /// guild room.
    /// </summary>
    public static string GetGuildName()
	{		
		return "TEST";
	}
}
