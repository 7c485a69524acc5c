/*
 * Owns every UI node found under _uiNodeRoot at Awake, keyed by GameObject name, and switches
 * between them as a stack in which only the top entry is shown. OpenUINode hides the current top
 * before pushing and showing the new node, and OpenPreviousUINode pops back to the one below.
 * OpenNodeOnTop and CloseTopNode show or hide overlay nodes without touching the stack, notifying
 * the node on top. The currency bar and connection nodes are toggled directly by name; the
 * connection node is wired as open and close callbacks of the network client in Awake.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIManager : MonoBehaviour
{
	//do not use this static value for complect reference
	public static bool _showNoticeMessage = true;
	
	#region Singleton
		/// <summary>
		/// Set in Awake and cleared in OnDestroy only by the instance that owns it, so Instance is
		/// null before Awake and after teardown.
		/// </summary>
		static UIManager _inst;

		public static UIManager Instance
		{
			get{				
				return _inst;
			}
		}
	#endregion
	
	public Transform _uiNodeRoot;
	public string CurrentOpenNodeName;	

	/// <summary>
	/// Keyed by node GameObject name; two children with the same name make Dictionary.Add throw in
	/// Awake.
	/// </summary>
	private Dictionary<string, UINodeDelegate> UINodeMap = new Dictionary<string, UINodeDelegate>();	
	/// <summary>
	/// History of stack-based nodes: the top entry is visible, and lower entries stay hidden until
	/// OpenPreviousUINode.
	/// </summary>
	private Stack<string> _openMenuStack = new Stack<string>();
	
	void Awake()
	{
		DontDestroyOnLoad(this);
		_inst = this;
		
		// UINodes Initialize
		foreach (Transform child in _uiNodeRoot)
		{
			UINodeDelegate nodeDelegate = child.gameObject.GetComponent<UINodeDelegate>();
			if (nodeDelegate != null)
			{
				UINodeMap.Add(nodeDelegate.gameObject.name, nodeDelegate);
				// Every node starts hidden, and one flagged _openWhenAwake is shown through
				// OpenUINode. A later flagged child therefore hides an earlier one and leaves it
				// below it on the stack.
				nodeDelegate.gameObject.SetActive(false);
				
				if (nodeDelegate._openWhenAwake)
				{
					OpenUINode(nodeDelegate.gameObject.name);
				}
			}
		}
		
		SydanoClient.Instance().OpenBlock = OpenConnectionUI;
		SydanoClient.Instance().CloseBlock = CloseConnectionUI;
	}
	
	void OnDestroy()
    {
        if (_inst == this)
            _inst = null;
    }

	public void OpenTownhudUINode( string fromNode, params object[] args ){
		OpenUINode ("TownHUD", args);
		PluginManager.Instance.TraceOnEvent ("ENTERED_TOWN", "NAV", "ENTERED_TOWN", "",
				true, PluginManagerConst.MissionID, null,
				"origin", fromNode, "destination", "TownHUD");
	}

	public void OpenUINode(string nodeName, params object[] args)
	{
		if (UINodeMap.ContainsKey(nodeName))
		{
			// The previous top is hidden but stays on the stack so it can be restored; unknown
			// names are ignored. Opening the node that is already on top hides it, reopens it and
			// pushes it a second time.
			if (_openMenuStack.Count > 0)
			{
				var topDlg = _openMenuStack.Peek();
				DoCloseUINode(topDlg);
			}
			CurrentOpenNodeName = nodeName;
			_openMenuStack.Push(nodeName);
			DoOpenUINode(nodeName, args);
		}
	}
	
	private void DoOpenUINode(string nodeName, params object[] args)
	{
		if (UINodeMap.ContainsKey(nodeName))
		{
			var nodeDelegate = UINodeMap[nodeName];
			
			// Nodes that are already active are not reopened, so OpenNode runs only on the change
			// from hidden to shown.
			if (!nodeDelegate.gameObject.activeSelf)
			{				
				nodeDelegate.gameObject.SetActive(true);
				
				nodeDelegate.OpenNode(args);
			}
		}
		else
		{
			Debug.LogWarning("Can not find ui " + nodeName);
		}
	}
	
	private void DoCloseUINode(string nodeName)
	{
		if (UINodeMap.ContainsKey(nodeName))
		{
			var nodeDelegate = UINodeMap[nodeName];
			
			if (nodeDelegate.gameObject.activeSelf)
			{
				nodeDelegate.OnCloseNode();
				nodeDelegate.gameObject.SetActive(false);
			}
		}
	}
	
	public void CloseAllUINode()
	{
		foreach (var tmpNodeName in _openMenuStack)
		{
			DoCloseUINode(tmpNodeName);
		}
		
		_openMenuStack.Clear();
	}
	
	public void OpenPreviousUINode()
	{
		if (_openMenuStack.Count > 1)
		{
			// Needs at least two entries so that a node remains to be shown; with only one entry
			// nothing happens.
			var topDlg = _openMenuStack.Pop();
			DoCloseUINode(topDlg);
			topDlg = _openMenuStack.Peek();
			DoOpenUINode(topDlg);
		}
	}
	
	public void CloseAllUIs()
	{
		foreach (var pair in UINodeMap)
		{
			// Unlike CloseAllUINode, this hides every active node, including overlays and the
			// currency bar, which are not on the stack.
			if (pair.Value.gameObject.activeSelf)
			{
				pair.Value.OnCloseNode();
				pair.Value.gameObject.SetActive(false);
			}
		}
		
		_openMenuStack.Clear();
	}
	
	public void OpenCurrencyBar()
	{
		// Indexing by key throws KeyNotFoundException if no node named CurrencyBar was registered;
		// the connection methods below behave the same way.
		var nodeDelegate = UINodeMap["CurrencyBar"];
		
		if (!nodeDelegate.gameObject.activeSelf)
		{				
			nodeDelegate.gameObject.SetActive(true);
				
			nodeDelegate.OpenNode();
		}
	}
	
	/// <summary>
	/// Overlay node names handled by CloseTopNodes; names that were never registered are skipped.
	/// </summary>
	private static string[] curTopsNodes = 
		{
			"UIBuyMaterial", 
			"UIHC2Energy", 
			"UIHCExchangeSC",
			"UIGearSetDetail"
		};
	
	private void CloseTopNodes()
	{
		foreach (var nodeName in curTopsNodes)
		{
			if (UINodeMap.ContainsKey(nodeName))
			{
				var nodeDelegate = UINodeMap[nodeName];
		
				if (nodeDelegate.gameObject.activeSelf)
				{
					nodeDelegate.gameObject.SetActive(false);
								
					nodeDelegate.OnCloseNode();
				}
			}
		}
	}
	
	public void CloseCurrencyBar()
	{
		var nodeDelegate = UINodeMap["CurrencyBar"];
		
		if (nodeDelegate.gameObject.activeSelf)
		{	
			nodeDelegate.gameObject.SetActive(false);
							
			nodeDelegate.OnCloseNode();
		}
	}
	
	public void OpenConnectionUI()
	{
		var nodeDelegate = UINodeMap["UIConnection"];
		
		if (!nodeDelegate.gameObject.activeSelf)
		{				
			nodeDelegate.gameObject.SetActive(true);
				
			nodeDelegate.OnOpenNode();
		}		
	}
	
	public void CloseConnectionUI()
	{
		var nodeDelegate = UINodeMap["UIConnection"];
		
		if (nodeDelegate.gameObject.activeSelf)
		{	
			nodeDelegate.gameObject.SetActive(false);
							
			nodeDelegate.OnCloseNode();
		}
	}
	
	public void OpenNodeOnTop(string nodeName)
	{
		if (!UINodeMap.ContainsKey(nodeName))
		{
			return;
		}
		
		
		// The stack top is only notified: it stays visible under the overlay, and the stack is
		// unchanged.
		var topDlg = _openMenuStack.Count > 0 ? _openMenuStack.Peek() : string.Empty;
		if (!string.IsNullOrEmpty(topDlg) && UINodeMap.ContainsKey(topDlg))
		{
			UINodeMap[topDlg].OnNodeWillBeCovered(nodeName);
		}
		
		var nodeDelegate = UINodeMap[nodeName];
			
		if (!nodeDelegate.gameObject.activeSelf)
		{				
			nodeDelegate.gameObject.SetActive(true);					
			nodeDelegate.OpenNode();
		}		
	}
	
	public void CloseTopNode(string nodeName)
	{
		if (!UINodeMap.ContainsKey(nodeName))
		{
			return;
		}

        string topDlg;
        if( _openMenuStack.Count > 0 )
            topDlg = _openMenuStack.Peek();
        else
            topDlg = string.Empty;

		if (!string.IsNullOrEmpty(topDlg) && UINodeMap.ContainsKey(topDlg))
		{
			// The stack top is told which overlay is going away before that overlay is hidden.
			UINodeMap[topDlg].OnNodeWillBeAppeared(nodeName);
		}
		
		var nodeDelegate = UINodeMap[nodeName];
		
		if (nodeDelegate.gameObject.activeSelf)
		{
			nodeDelegate.gameObject.SetActive(false);					
			nodeDelegate.OnCloseNode();
		}
	}
	
	public void ResetManager()
	{
		if (UINodeMap.ContainsKey("UIIAP"))
		{
			CloseTopNode("UIIAP");
		}
		
		// The IAP overlay is closed first through CloseTopNode, so the stack top receives its
		// notification before CloseAllUIs empties the stack.
		IAPManager.Instance.CloseWaitingMessageBox();
		
		CloseConnectionUI();
		
		CloseAllUIs();
	}
	
	public string GetCurrentOpenNodeName()
	{
		if (_openMenuStack.Count > 0)
		{
			return _openMenuStack.Peek();
		}
		else
		{
			return string.Empty;
		}
	}
}
