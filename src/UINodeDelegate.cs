/*
 * Base for the UI nodes that UIManager drives. OpenNode either hands the node to a Lua runner or
 * calls the matching OnOpenNode overload, and the virtual hooks receive close and cover
 * notifications.
 */
using UnityEngine;

public class UINodeDelegate : MonoBehaviour
{
	protected LuaStart _luaStart;
	public bool _openWhenAwake;
	protected bool _enableLua;

	public void OpenNode(params object[] args)
	{
		if (_enableLua && _luaStart != null)
		{
			_luaStart.Run(gameObject);
		}
		else
		{
			// An empty args array selects the parameterless overload, which the leaderboard and
			// rule nodes override; any argument selects the params overload instead.
			if (args.Length == 0)
			{
				OnOpenNode();
			}
			else
			{
				OnOpenNode(args);
			}
		}
	}

	public void CloseNode() { Close(); }

	public virtual void OnOpenNode(params object[] args) { }
	public virtual void OnOpenNode() {}
	public virtual void OnCloseNode() {}
	public virtual void OnNodeWillBeCovered(string byNode) { }
	public virtual void OnNodeWillBeAppeared(string fromNode) { }

	protected virtual void Close()
	{
		UIManager.Instance.CloseAllUINode();
	}
			
	public virtual void TellMe( GameObject sender ) {
	}		
	
	public virtual void Message( GameObject sender )
	{
     	// Button clicks become messages named after the sender, with spaces replaced by
     	// underscores: a sender named "my rank button" yields Message_my_rank_button.
     	string lMsg = "Message_" + sender.name;  
		lMsg = lMsg.Replace( ' ', '_' );
	
		//send message to lua environment
		if( _luaStart && _enableLua ) {
			_luaStart.OnMessage(lMsg, sender);
		} else {
			gameObject.SendMessage(lMsg, sender, SendMessageOptions.DontRequireReceiver);
		}
	}		
}
