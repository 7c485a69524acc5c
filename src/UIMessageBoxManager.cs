/*
 * Creates, stacks and destroys all message boxes. Every Show method except
 * ShowBundleDownloadMessageBox ends in the seven-argument ShowMessageBox. That method refuses to
 * open a box during an in-app purchase transaction, instantiates the prefab chosen by the MB_TYPE
 * bits under the current UI camera object, relabels its buttons, records it in _list, and
 * renumbers panel depths so later boxes sit above earlier ones. UIMessageBox closes itself through
 * CloseMessageBox, which keeps _list in step with the live objects. The convenience methods build
 * localized text and wrap caller callbacks with navigation such as opening the inventory or
 * resending a failed server message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;

public class UIMessageBoxManager : MonoBehaviour
{
    public GameObject _MB_OK;
    public GameObject _MB_CANCEL;
    public GameObject _MB_YESNO;
    public GameObject _MB_OKCANCEL;
    public GameObject _MB_Waiting;
    public GameObject _MB_AutoDownloading;
    public GameObject _MB_Options;
    public GameObject _MB_Text;
    public GameObject _MB_SHOW_ITEM;

    /// <summary>
    /// The depth given to the oldest open box; each later box gets one more.
    /// </summary>
    public int _baseDeepOffsect = 300;
    /// <summary>
    /// Open boxes in the order they were opened; a box's index decides its panel depth.
    /// </summary>
    private List<GameObject> _list = new List<GameObject>();

    public enum CGSErrorType
    {
        RETRY_ONLY,
        RETRY_OK,
        OK_ONLY,
    }

    private const float AlertTextLayer = -20.0f;

    private const float EventListLayer = -20.0f;

    public float _buttonOffsetForMoreLine = 50;

    private static UIMessageBoxManager _instance = null;
    public static UIMessageBoxManager Instance
    {
        get
        {
            // Searches the scene again when the cached reference is missing or its object has been
            // destroyed.
            if (_instance == null || !_instance)
            {
                _instance = GameObject.FindObjectOfType(typeof(UIMessageBoxManager)) as UIMessageBoxManager;
            }

            return _instance;
        }
    }

    void Awake()
    {
        // Keeps the manager alive across scene loads.
        DontDestroyOnLoad(transform.gameObject);
    }

    public void OnDestroy()
	{
        // Clearing the field lets Instance search the scene again.
        _instance = null;
    }

    public bool hasBoxOpening()
    {
        return _list.Count > 0;
    }

    public void CloseAllMessageBox()
    {
        // Walks backwards because CloseMessageBox removes entries from _list.
        for (int i = _list.Count - 1; i >= 0; i-- )
        {
            CloseMessageBox(_list[i]);
        }
    }

    public void CloseMessageBox(GameObject messageBox)
    {
        // Removing an object that is not in the list does nothing to the list, but the object is
        // still destroyed.
        _list.Remove(messageBox);
        NGUITools.Destroy(messageBox);
    }

    public GameObject ShowMessageBoxMoneyNotEnough(bool hcNotEnough, UIMessageBox.OnClickCallback clickCallback = null)
    {
        string text = "IDS_HC_NOT_ENOUGH";
        // Only the hard-currency case also asks PluginManager to show the insufficient_funds_hc
        // window. Either way, an OK/Cancel box shows the matching text.
        if (!hcNotEnough)
        {
            text = "IDS_SC_NOT_ENOUGH";
        }
        else
        {
            PluginManager.Instance.ShowPHWindow("insufficient_funds_hc", false);
        }
        string stringText = Localization.instance.Get(text);
		return ShowMessageBox(stringText, string.Empty, MB_TYPE.MB_OKCANCEL, clickCallback);
    }

    public GameObject ShowFriendCountFullMessageBox(UIMessageBox.OnClickCallback clickCallback = null)
    {
		string stringText = Localization.instance.Get("IDS_CGS_ERROR_5701");
		return Instance.ShowMessageBox(stringText, null, MB_TYPE.MB_OK, clickCallback);
    }

    public GameObject ShowPsNotHighEnoughMessageBox(UIMessageBox.OnClickCallback clickCallback = null)
    {
        string caption = Localization.instance.Get("IDS_REQUIRED_PS_TITLE");
        string stringText = Localization.instance.Get("IDS_REQUIRED_PS_TIPS");
        return ShowMessageBox(stringText, caption, "IDS_BUTTON_UPGRADE", "IDS_BUTTON_GETGEAR", MB_TYPE.MB_OPTIONS,
           delegate(ID_BUTTON buttonID)
           {
               // Option 1 opens the character upgrade node and option 2 opens the gacha cover
               // page.
               if (buttonID == ID_BUTTON.ID_OPTION1)
               {
                   UIManager.Instance.OpenUINode("UICharUpdate");
               }
               else if (buttonID == ID_BUTTON.ID_OPTION2)
               {
                   UIManager.Instance.OpenUINode("UIGachaCoverPage");
               }
		   });
    }

    public GameObject ShowInventoryFullMessageBox(UIMessageBox.OnClickCallback clickCallback = null)
    {
        string caption = Localization.instance.Get("IDS_INVENTORY_FULL_TITLE");
        string stringText = Localization.instance.Get("IDS_INVENTORY_FULL_TIP");
        // Delegate + combines both handlers: InventoryFullCallback runs first, then clickCallback.
        // A null clickCallback leaves only the first.
        return ShowMessageBox(stringText, caption, "IDS_FULL_INVENTORY", "IDS_FULL_GOTOVIP", MB_TYPE.MB_OPTIONS, InventoryFullCallback + clickCallback);
	}
	
	private void InventoryFullCallback(ID_BUTTON id)
	{
		if(id == ID_BUTTON.ID_OPTION1)
		{
			OpenInventory();
		}
		else if(id == ID_BUTTON.ID_OPTION2)
		{	
			UIManager.Instance.OpenNodeOnTop("UIVIP");
		}
	}

    public GameObject ShowInventoryOverflowMessageBox(UIMessageBox.OnClickCallback clickCallback = null, MB_TYPE messageType = MB_TYPE.MB_OKCANCEL)
    {
        string caption = Localization.instance.Get("IDS_INVENTORY_OVERFLOW_TITLE");
        string stringText = Localization.instance.Get("IDS_INVENTORY_OVERFLOW_TIP");
        return ShowMessageBox(stringText, caption, messageType,
           (UIMessageBox.OnClickCallback)delegate(ID_BUTTON buttonID)
           {
			   if(messageType == MB_TYPE.MB_OKCANCEL && buttonID == ID_BUTTON.ID_OK)
               {
					OpenInventory();
               }
           }
           + clickCallback);
	}
	
	private void OpenInventory()
	{
		// Outside the town, the level manager loads the town with the inventory load type instead
		// of opening the node directly.
		if(LevelManager.Instance.IsTownLoaded)
		{
			UIManager.Instance.OpenUINode("UIInventory");
		}
		else
		{
			LevelManager.Instance.ClearAndGoToTownForNode(LoadingLevel.LoadType.LoadTownForInventory);
		}
	}
    public GameObject ShowMessageBox(string text)
    {
        // Text-only boxes use the fading text prefab with no caption and no callback.
        return ShowMessageBox(text, string.Empty, MB_TYPE.MB_TEXT, null);
    }

    public GameObject ShowMessageBox(string text, string caption, MB_TYPE type = MB_TYPE.MB_OK, UIMessageBox.OnClickCallback clickCallback = null, bool beCenter = true)
    {
        // Null button keys leave the prefab's own button labels in place.
        return ShowMessageBox(text, caption, null, null, type, clickCallback, beCenter);
    }

    public GameObject ShowCGSErrorMessageBox(int errorCode, CGSErrorType type = CGSErrorType.OK_ONLY, BnMessage message = null, UIMessageBox.OnClickCallback callback = null)
    {
        string stringText = CGSErrorCodeManager.GetString(errorCode);
        string okString = Localization.instance.Get("IDS_BUTTON_CANCEL");
        string retryString = Localization.instance.Get("IDS_NATIVE_SERVER_BUTTON_RETRY");
        // Without a message there is nothing to resend, so any requested type falls back to
        // OK_ONLY.
        CGSErrorType realType = message == null ? CGSErrorType.OK_ONLY : type;
        switch (realType)
        {
            case CGSErrorType.RETRY_ONLY:
                // Retry-only uses the OK prefab with its button relabeled. Any press resends the
                // message, and the caller's callback is not used.
                return ShowMessageBox(stringText, string.Empty, retryString, string.Empty, MB_TYPE.MB_OK,
                                      delegate
                                      {
                                          SydanoClient.Instance().ResendBnMessage(message);
                                      });
            case CGSErrorType.OK_ONLY:
                return ShowMessageBox(stringText, string.Empty, MB_TYPE.MB_OK, callback);
            case CGSErrorType.RETRY_OK:
                // OK resends the message; any other button goes to the caller's callback if one
                // was given.
                return ShowMessageBox(stringText, string.Empty, retryString, okString, MB_TYPE.MB_OKCANCEL,
                                      delegate(ID_BUTTON buttonID)
                                      {
                                          if (buttonID == ID_BUTTON.ID_OK)
                                          {
                                              SydanoClient.Instance().ResendBnMessage(message);
                                          }
                                          else if (callback != null)
                                          {
                                              callback(buttonID);
                                          }
                                      });
        }
        // Reached only for a CGSErrorType value outside the three handled cases.
        return null;
    }

    public GameObject ShowItemMessageBox(string itemId, int itemCount, string text, string caption, UIMessageBox.OnClickCallback callback)
    {
        // This call can return null, for example during a purchase transaction, so the item is
        // filled only when a box exists.
        GameObject messageBox = this.ShowMessageBox(text, caption, MB_TYPE.MB_SHOW_ITEM, callback);
        if (messageBox != null)
        {
            MessageBoxShowItem showItem = messageBox.GetComponent<MessageBoxShowItem>();
            showItem.UpdateItem(itemId, itemCount);
        }
        return messageBox;
    }

    public GameObject ShowBundleDownloadMessageBox(UIMessageBox.OnClickCallback callback)
    {
	    GameObject uiCameraObj = MessageBoxCamera.Instance.GetCurUICameraObj();
	    // Adds the download prefab directly, skipping the purchase check and SetParams.
	    GameObject messageBox = NGUITools.AddChild(uiCameraObj, _MB_AutoDownloading);

        _list.Add(messageBox);
        // Renumbers every open box. With an offset of 300 and three boxes, the depths become 300,
        // 301 and 302.
        for (int i = 0; i < _list.Count; i++)
        {
		   _list[i].GetComponent<UIPanel>().depth = i + _baseDeepOffsect;
        }

        return messageBox;
    }

    public GameObject ShowMessageBox(string text, string caption, string buttonLeft, string buttonRight, MB_TYPE type, UIMessageBox.OnClickCallback clickCallback, bool beCenter = true)
    {
        LoggerSingleton<Logger>.Debug("ShowMessageBox : " + text + " - " + caption + " - " + type + " - IsInTransctionActive : " + IAPManager.Instance.IsInTransctionActive);
        
        // While a purchase transaction is active no box is created, and callers get null.
        if (IAPManager.Instance.IsInTransctionActive)
            return null;

        GameObject messageBox;

	    GameObject uiCameraObj = MessageBoxCamera.Instance.GetCurUICameraObj();

        // The branches are tested in this order and the first matching type bit picks the prefab.
        // A value carrying several bits therefore gets only the first listed branch.
        if ((type & MB_TYPE.MB_OK) != 0)
        {
		    messageBox = NGUITools.AddChild(uiCameraObj, _MB_OK);
            // buttonLeft and buttonRight are localization keys. Setting UILocalize.key and sending
            // OnLocalize refreshes the label text at once, while a label without UILocalize keeps
            // its prefab text.
            if (buttonLeft != null)
            {
                UILocalize tsLocalize = messageBox.transform.FindChild("Panel/Button(OK)/Label").gameObject.GetComponent<UILocalize>();
                if (tsLocalize != null)
                {
                    tsLocalize.key = buttonLeft;
                    tsLocalize.SendMessage("OnLocalize");
                }
            }
        }
        else if ((type & MB_TYPE.MB_CANCEL) != 0)
        {
		    messageBox = NGUITools.AddChild(uiCameraObj, _MB_CANCEL);
            if (buttonLeft != null)
            {
                UILocalize tsLocalize = messageBox.transform.FindChild("Panel/Button(Cancel)/Label").gameObject.GetComponent<UILocalize>();
                if (tsLocalize != null)
                {
                    tsLocalize.key = buttonLeft;
                    tsLocalize.SendMessage("OnLocalize");
                }
            }
        }
        else if ((type & MB_TYPE.MB_YESNO) != 0)
        {
		    messageBox = NGUITools.AddChild(uiCameraObj, _MB_YESNO);
        }
        else if ((type & MB_TYPE.MB_OKCANCEL) != 0 || (type & MB_TYPE.MB_SHOW_ITEM) != 0)
        {
            // The item-display prefab uses the same OK and Cancel button paths as the OK/Cancel
            // prefab.
            bool isShowItem = (type & MB_TYPE.MB_SHOW_ITEM) != 0;
            messageBox = NGUITools.AddChild(uiCameraObj, isShowItem ? _MB_SHOW_ITEM : _MB_OKCANCEL);

            if (buttonLeft != null)
            {
                UILocalize tsLocalize = messageBox.transform.FindChild("Panel/Button(OK)/Label").gameObject.GetComponent<UILocalize>();
                if (tsLocalize != null)
                {
                    tsLocalize.key = buttonLeft;
                    tsLocalize.SendMessage("OnLocalize");
                }
            }

            if (buttonRight != null)
            {
                UILocalize tsLocalize = messageBox.transform.FindChild("Panel/Button(Cancel)/Label").gameObject.GetComponent<UILocalize>();
                if (tsLocalize != null)
                {
                    tsLocalize.key = buttonRight;
                    tsLocalize.SendMessage("OnLocalize");
                }
            }
        }
        else if ((type & MB_TYPE.MB_WAITING) != 0)
        {
		    messageBox = NGUITools.AddChild(uiCameraObj, _MB_Waiting);
        }
        else if ((type & MB_TYPE.MB_OPTIONS) != 0)
        {
		    messageBox = NGUITools.AddChild(uiCameraObj, _MB_Options);
            if (buttonLeft != null)
            {
                UILocalize tsLocalize = messageBox.transform.FindChild("Panel/OPTION1/Label").gameObject.GetComponent<UILocalize>();
                if (tsLocalize != null)
                {
                    tsLocalize.key = buttonLeft;
                    tsLocalize.SendMessage("OnLocalize");
                }
            }
            if (buttonRight != null)
            {
                UILocalize tsLocalize = messageBox.transform.FindChild("Panel/OPTION2/Label").gameObject.GetComponent<UILocalize>();
                if (tsLocalize != null)
                {
                    tsLocalize.key = buttonRight;
                    tsLocalize.SendMessage("OnLocalize");
                }
            }
        }
        else if ((type & MB_TYPE.MB_TEXT) != 0)
        {
		    messageBox = NGUITools.AddChild(uiCameraObj, _MB_Text);
			// Restarts the fade so the text box animates from its first frame.
			TweenAlpha tween = messageBox.transform.GetComponent<TweenAlpha>();
			if(tween != null)
			{
				tween.ResetToBeginning();
				tween.enabled = true;
			}
		}
        else
        {
            messageBox = null;
        }

        // The new box goes last in the list, so it receives the highest depth.
        _list.Add(messageBox);
        for (int i = 0; i < _list.Count; i++)
        {
		   _list[i].GetComponent<UIPanel>().depth = i + _baseDeepOffsect;
        }

        // Every prefab reached here must carry a UIMessageBox component, which receives the text,
        // caption, callback and alignment.
        UIMessageBox msgBox = messageBox.GetComponent<UIMessageBox>();
        msgBox.SetParams(text, caption, clickCallback, beCenter);

        return messageBox;
	}
	
	/// <summary>
	/// Nested logger that tags this class's debug output with its own name.
	/// </summary>
	private class Logger : LoggerSingleton<Logger>
    {
        public Logger()
        {
            SetLoggerName("UIMessageBoxManager");
        }
    }
}
