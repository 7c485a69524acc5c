/*
 * Draws a constellation's image and sockets and routes socket clicks. Awake wraps each child of
 * Sockets in a UISocket that caches its widgets. UpdateContent then binds socket i of the config
 * to wrapper i, renames that wrapper's object to the socket id, and sets a click handler that
 * highlights only that socket before calling the caller's callback. ClickSocket and
 * PlayAnimationForSocket find sockets by the renamed object names, so they depend on UpdateContent
 * having run first. A lock panel with a hint covers the view while the constellation is locked.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIConstellationSockets : MonoBehaviour
{
	private UIPanel lockPanel;
	private UILabel lockHintLabel;
	private UIWidget container;
	private UITexture texture;
	private List<UISocket> sockets;
	
	/// <summary>
	/// Caches the child widgets of one socket object; the highlight is hidden as soon as the
	/// wrapper is built.
	/// </summary>
	private class UISocket
	{
		public GameObject rootObject;
		public UISprite lockSprite;
		public UISprite typeSprite;
		public UITexture crystalTexture;
		public UISprite extraSprite;
		public UISprite circleSprite;
		public UITexture effectTexture;
		private GameObject highlight;
		
		public UISocket(Transform rootTrans)
		{
			rootObject = rootTrans.gameObject;
			lockSprite = rootTrans.FindChild("LockSprite").GetComponent<UISprite>();
			typeSprite = rootTrans.FindChild("TypeSprite").GetComponent<UISprite>();
			crystalTexture = rootTrans.FindChild("CrystalTexture").GetComponent<UITexture>();
			effectTexture = rootTrans.FindChild("EffectTexture").GetComponent<UITexture>();
			// Takes the first UISprite on the crystal texture object or any of its children.
			extraSprite = crystalTexture.GetComponentInChildren<UISprite>();
			circleSprite = rootTrans.FindChild("CircleSprite").GetComponent<UISprite>();
			highlight = rootTrans.FindChild("Highlight").gameObject;
			highlight.SetActive(false);
		}
		
		public void SetHighlight(bool active)
		{
			highlight.SetActive(active);
		}
	}
	void Awake()
	{
		lockPanel = transform.FindChild("LockHintPanel").GetComponent<UIPanel>();
		lockHintLabel = transform.FindChild("LockHintPanel/LockHintLabel").GetComponent<UILabel>();
		container = GetComponent<UIWidget>();
		texture = transform.FindChild("Texture").GetComponent<UITexture>();
		sockets = new List<UISocket>();
		Transform socketTrans = transform.FindChild("Sockets");
		foreach(Transform child in socketTrans)
		{
			UISocket socket = new UISocket(child);
			sockets.Add(socket);
		}
	}
	/// <summary>
	/// Widget sizes are integers, so each value is rounded, e.g. 120.6 becomes 121.
	/// </summary>
	public void UpdateSize(float width, float height)
	{
		container.width = Mathf.RoundToInt(width);
		container.height = Mathf.RoundToInt(height);
	}
	public void UpdateContent(string id, UIEventListener.VoidDelegate socketClickedCallback)
	{
		ConstellationConfig config = Singleton<ConstellationManager>.Instance.configMap[id];
		gameObject.name = config.id;
		texture.mainTexture = EWDataManager.Instance.LoadData(config.imagePath) as Texture2D; 
		
		// Walks the socket objects; if the config has fewer sockets, it logs an error and stops,
		// and the remaining objects keep whatever they showed before.
		for(int i=0;i<sockets.Count;i++)
		{
			if(i >= config.sockets.Count)
			{
				LoggerSingleton<AppLogger>.Error("No pre-defined socket object!");
				break;
			}
			
			ConstellationConfig.Socket socket = config.sockets[i];
			
			sockets[i].rootObject.name = socket.id;
			// Each reused socket object is reset before its state is chosen, so a crystal, groove
			// sprite or effect material from an earlier config does not linger.
			sockets[i].typeSprite.spriteName = string.Empty;
			sockets[i].lockSprite.enabled = false;
			sockets[i].crystalTexture.mainTexture = null;
			sockets[i].effectTexture.material = null;
			sockets[i].extraSprite.spriteName = string.Empty;
			
			// The combined delegate runs SocketClicked first and then the callback. Assigning
			// rather than adding means repeated UpdateContent calls do not stack handlers. A null
			// callback leaves only SocketClicked.
			UIEventListener.Get(sockets[i].rootObject).onClick = SocketClicked + socketClickedCallback;
			if(config.IsSocketUnlocked(socket.id))
			{
				// An open, empty socket shows its type sprite; a filled one shows the crystal
				// icon, groove sprite and an effect material chosen by the crystal's socket type;
				// a locked one shows the type sprite plus the lock.
				if(string.IsNullOrEmpty(socket.socketedId))
				{
					sockets[i].typeSprite.spriteName = "socket_type_" + socket.type;
				}
				else
				{
					sockets[i].typeSprite.spriteName = string.Empty;
					string crystalId = socket.socketedId;
					ItemDisplayData crystalData = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>("JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData").GetItemDisplayData(crystalId);
					string crystalPath = crystalData.GetIconPath();
					sockets[i].crystalTexture.mainTexture = EWDataManager.Instance.LoadData(crystalPath) as Texture2D;
					sockets[i].extraSprite.spriteName = crystalData.grooveIcon;
					sockets[i].effectTexture.material = EWDataManager.Instance.LoadData(InventoryItemCrystal.GetEffectMatPath(crystalData.socketType)) as Material;
				}
			}
			else
			{
				sockets[i].typeSprite.spriteName = "socket_type_" + socket.type;
				sockets[i].lockSprite.enabled = true;
			}

			// The lock panel and its hint follow config.unlocked only, whatever the individual
			// socket states are.
			if (config.unlocked)
			{
				lockPanel.gameObject.SetActive(false);
			}
			else
			{
				lockPanel.gameObject.SetActive(true);
				lockHintLabel.text = Localization.instance.Get(config.lockIds);
			}
		}
	}
	
	public void PlayAnimationForSocket(string socketId)
	{
		foreach(UISocket socket in sockets)
		{
			if(socket.rootObject.name == socketId)
			{
				return;
			}
		}
	}
	/// <summary>
	/// Fires the stored onClick with the socket object, so highlight and callback run as for a real
	/// tap; it needs UpdateContent to have assigned that handler, and only the first name match is
	/// used.
	/// </summary>
	public void ClickSocket(string socketId)
	{
		for(int i=0;i<sockets.Count;i++)
		{
			if(sockets[i].rootObject.name == socketId)
			{
				UIEventListener listener = UIEventListener.Get(sockets[i].rootObject);
				listener.onClick(listener.gameObject);
				break;
			}
		}
	}
	public void AppearOnScreen()
	{

	}
	/// <summary>
	/// Clears every socket highlight.
	/// </summary>
	public void DisappearFromScreen()
	{
		for(int i=0; i<sockets.Count; i++)
		{
			sockets[i].SetHighlight(false);
		}
	}
	
	/// <summary>
	/// Turns the highlight on for the clicked socket and off for all others, so at most one socket
	/// is highlighted.
	/// </summary>
	private void SocketClicked(GameObject go)
	{
		for(int i=0;i<sockets.Count;i++)
		{
			if(sockets[i].rootObject == go)
			{
				sockets[i].SetHighlight(true);
			}
			else
			{
				sockets[i].SetHighlight(false);
			}
		}
	}
}
