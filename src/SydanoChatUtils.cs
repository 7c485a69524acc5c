/*
 * Maps wire strings to the SydanoChat enums: command names to message types by comparing against
 * the enum member names, and room names to room kinds. Unrecognised input falls back to NONE or
 * NODEFINED.
 */
using UnityEngine;

public class SydanoChatUtils
{
    /// <summary>
    /// Case-sensitive match against the enum names; gives the same result as SydanoChat's private
    /// GetMessageTypeFromString.
    /// </summary>
    public static SydanoChat.SydanoChatMessageType GetMessageType(string cmd)
    {
        if (cmd == SydanoChat.SydanoChatMessageType.IDENTITY.ToString())
        {
			return SydanoChat.SydanoChatMessageType.IDENTITY;
		}
		
        if (cmd == SydanoChat.SydanoChatMessageType.JOIN.ToString())
        {
			return SydanoChat.SydanoChatMessageType.JOIN;
		}
		
		if (cmd == SydanoChat.SydanoChatMessageType.QUIT.ToString())
        {
			return SydanoChat.SydanoChatMessageType.QUIT;
		}
		if (cmd == SydanoChat.SydanoChatMessageType.NORMAL.ToString())
        {
			return SydanoChat.SydanoChatMessageType.NORMAL;
		}
		
		return SydanoChat.SydanoChatMessageType.NONE;
	}
	
	/// <summary>
	/// Only the literal name "WORLD" counts as the world room, so a custom world room from account
	/// info yields NODEFINED unless it equals the guild name.
	/// </summary>
	public static SydanoChat.SydanoChatRoom GetChatRoom(string roomName)
	{
	    if (roomName == SydanoChat.SydanoChatRoom.WORLD.ToString())
	    {
	    return SydanoChat.SydanoChatRoom.WORLD;
	    }

        // Compared against the fixed name from SydanoChatConfigs.GetGuildName.
        if (roomName == SydanoChatConfigs.GetGuildName())
        {
        return SydanoChat.SydanoChatRoom.GUILD;
        }

	    return SydanoChat.SydanoChatRoom.NODEFINED;
	}
}
