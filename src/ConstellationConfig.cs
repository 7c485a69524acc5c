/*
 * Config for a constellation and its sockets. A socket is unlocked when the constellation is
 * unlocked and the current role's level reaches the socket's enableLevel.
 */
using System.Collections.Generic;

public class ConstellationConfig
{
	public string id;
	
	public string nameIds;
	
	public string descIds;
	
	public string shortDescIds;
	
	public string imagePath;
	
	public string prefabPath;
	
	public string unlockEvent;
	
	public string lockIds;

    public bool unlocked;
	
	public List<Socket> sockets;
	
	public class Socket
	{
	    public string id;
	
	    public int type;
	
	    public int enableLevel;

		public string socketedId;
	}
	
	public Socket GetSocket(string socketId)
	{
		// Returns the first socket with a matching id, or null.
		return sockets.Find((socket) => socket.id == socketId);
	}
	
	public bool IsSocketUnlocked(string socketId)
	{
		return unlocked && !(GetSocket(socketId).enableLevel > PlayerAccountManager.Instance.accountInfo.curRoleInfo.level);
	}
}
