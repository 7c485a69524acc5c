/*
 * Delivers UI events from publishers to subscribers synchronously, inside one process. A
 * subscriber registers a UIEventObject for one event type. That object holds one of four callback
 * shapes and an optional owner reference. The singleton files these objects in a dictionary of
 * lists keyed by event type. PushEvent wraps the payload in a UIEventMessage and calls EventHandle
 * at once, which invokes each subscriber for that type in registration order before PushEvent
 * returns. UnRegObject drops subscriptions by owner reference, for every type or for one, which
 * lets a screen register with itself as owner and clear everything when it closes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIEventManager : SingletonPtr<UIEventManager>
{
	/// <summary>
	/// Tags which payload field a message carries and which callback shape a subscription holds;
	/// DoCallback switches on the subscriber's tag, not the message's.
	/// </summary>
	public enum PARAM_TYPE
	{
		_PARAM_NONE_,
		_PARAM_INT_,
		_PARAM_STRING_,
		_PARAM_OBJ_,
		_PARAM_OBJS_
	}

	/// <summary>
	/// Payload for one pushed event. Each setter also overwrites ParamType, so the last field
	/// assigned decides the tag, and unassigned fields keep their defaults of 0, an empty string or
	/// null.
	/// </summary>
	public class UIEventMessage
	{
		public UIEventType eventType = UIEventType._TYPE_UNKOWN_;

		public PARAM_TYPE ParamType;

		public int paramInt 
		{ 
			get 
			{
				return this._paramInt;
			}
			set
			{
				this._paramInt = value;
				this.ParamType = PARAM_TYPE._PARAM_INT_;
			}
		}

		public string paramStr
		{ 
			get 
			{
				return this._paramStr;
			}
			set
			{
				this._paramStr = value;
				this.ParamType = PARAM_TYPE._PARAM_STRING_;
			}
		}

		public object paramObj
		{ 
			get 
			{
				return this._paramObj;
			}
			set
			{
				this._paramObj = value;
				this.ParamType = PARAM_TYPE._PARAM_OBJ_;
			}
		}

		public IList paramObjs
		{ 
			get 
			{
				return this._paramObjs;
			}
			set
			{
				this._paramObjs = value;
				this.ParamType = PARAM_TYPE._PARAM_OBJS_;
			}
		}

		private int _paramInt;

		/// <summary>
		/// Starts empty rather than null, so a string subscriber fired by a push that carried no
		/// string receives string.Empty.
		/// </summary>
		private string _paramStr = string.Empty;
		
		private object _paramObj;
		
		private IList _paramObjs;

		public UIEventMessage(UIEventType type)
		{
			this.eventType = type;
		}
	}

	public delegate void EventOnMessage(UIEventType msgType);

	public delegate void EventOnMessageParaInt(UIEventType msgType, int param);

	public delegate void EventOnMessageParaStr(UIEventType msgType, string param);

	public delegate void EventOnMessageParamsObj(UIEventType msgType, IList objs);

	/// <summary>
	/// One subscription: an event type, an owner reference used only when unregistering, and a
	/// callback. SetCallback sets the tag together with its delegate, so calling it a second time
	/// with another shape switches which stored delegate DoCallback uses.
	/// </summary>
	public class UIEventObject
	{
		public UIEventType eventType = UIEventType._TYPE_UNKOWN_;

		public PARAM_TYPE ParamType;
		
		public object EventRefObj { get; set; }
		
		private EventOnMessage callback;
		
		private EventOnMessageParaInt callbackInt;
		
		private EventOnMessageParaStr callbackStr;

		private EventOnMessageParamsObj callbackObjs;
		
		public bool IsDelegateCall = false;
		
		public UIEventType GetEventId()
		{
			return this.eventType;
		}
		
		public void SetCallback(EventOnMessage _callback, object _refObj = null)
		{
			this.ParamType = PARAM_TYPE._PARAM_NONE_;
			this.callback = _callback;
			this.EventRefObj = _refObj;
		}
		
		public void SetCallback(EventOnMessageParaInt _callback, object _refObj = null)
		{
			this.ParamType = PARAM_TYPE._PARAM_INT_;
			this.callbackInt = _callback;
			this.EventRefObj = _refObj;
		}
		
		public void SetCallback(EventOnMessageParaStr _callback, object _refObj = null)
		{
			this.ParamType = PARAM_TYPE._PARAM_STRING_;
			this.callbackStr = _callback;
			this.EventRefObj = _refObj;
		}

		public void SetCallback(EventOnMessageParamsObj _callback, object _refObj = null)
		{
			this.ParamType = PARAM_TYPE._PARAM_OBJS_;
			this.callbackObjs = _callback;
			this.EventRefObj = _refObj;
		}

		/// <summary>
		/// Chooses the delegate by this subscription's ParamType and reads the matching message
		/// field whatever the message's own tag, so an int subscriber fed a push without an int
		/// receives 0.
		/// </summary>
		public void DoCallback(UIEventMessage msg)
		{
			switch(this.ParamType)
			{
			case PARAM_TYPE._PARAM_NONE_:
				this.callback(this.eventType);
				break;
			case PARAM_TYPE._PARAM_INT_:
				this.callbackInt(this.eventType, msg.paramInt);
				break;
			case PARAM_TYPE._PARAM_STRING_:
				this.callbackStr(this.eventType, msg.paramStr);
				break;
			case PARAM_TYPE._PARAM_OBJS_:
				this.callbackObjs(this.eventType, msg.paramObjs);
				break;
			}
		}
	}

	/// <summary>
	/// Maps event type to subscribers in registration order. A list is created on the first
	/// registration for its type and is only ever emptied, never removed, so a key can map to an
	/// empty list.
	/// </summary>
	private Dictionary<UIEventType, List<UIEventObject>> _eventObjectMap = new Dictionary<UIEventType, List<UIEventObject>>();
	
	public UIEventManager()
	{
	}
	
	/// <summary>
	/// Returns 0 both for a type never registered and for one whose subscribers have all been
	/// removed.
	/// </summary>
	public int GetEventObjectCnt(UIEventType type)
	{
		if (this._eventObjectMap.ContainsKey(type))
		{
			List<UIEventObject> rlist = this._eventObjectMap[type];
			if (null != rlist)
				return rlist.Count;
			return 0;
		}
		
		return 0;
	}
	
	private void DispatchMessage()
	{
	}
	
	/// <summary>
	/// Objects are filed under their own eventType, so the inner check only filters out one whose
	/// public eventType was changed after registration.
	/// </summary>
	private void EventHandle(UIEventMessage msg)
	{
		if (this._eventObjectMap.ContainsKey(msg.eventType))
		{
			List<UIEventObject> list = this._eventObjectMap[msg.eventType];
			if (null != list && list.Count > 0)
			{
				// A copy: a handler may unregister (e.g. close its screen) while the event runs.
				new List<UIEventObject>(list).ForEach((UIEventObject obj) => {
					if (obj.eventType == msg.eventType)
						obj.DoCallback(msg);
				});
			}
		}
	}
	
	/// <summary>
	/// There is no duplicate check: registering the same callback twice for one type makes it fire
	/// twice per push.
	/// </summary>
	private void AddEventObject(UIEventObject obj)
	{
		List<UIEventObject> list = null;
		if (this._eventObjectMap.ContainsKey(obj.eventType))
		{
			list = this._eventObjectMap[obj.eventType];
		}
		else
		{
			list = new List<UIEventObject>();
			this._eventObjectMap[obj.eventType] = list;
		}
		list.Add(obj);
	}
	
	
	/// <summary>
	/// Walks every type's list even when a specific type is given; _TYPE_UNKOWN_ acts as a wildcard
	/// for all types. Owners are compared by reference, so UnRegObject(null) removes every
	/// subscription that was registered without an owner.
	/// </summary>
	private void RemoveEventObject(object refObj, UIEventType eventType)
	{
		IEnumerator em = this._eventObjectMap.Values.GetEnumerator();
		while(em.MoveNext())
		{
			List<UIEventObject> list = em.Current as List<UIEventObject>;
			if (list.Count > 0)
			{
				if (eventType == UIEventType._TYPE_UNKOWN_)
				{					
					list.RemoveAll((UIEventObject item) => {
						return item.EventRefObj == refObj;
					});
				}
				else
				{
					list.RemoveAll((UIEventObject item) => {
						return item.EventRefObj == refObj
								&& item.eventType == eventType;
					});
				}
			}
		}
	}
	
	public static void RegEventObject(UIEventObject obj)
	{
		Instance.AddEventObject(obj);
	}
	
	/// <summary>
	/// Each overload builds a fresh subscription, so every call adds a new entry even for an
	/// identical callback and owner.
	/// </summary>
	public static void RegEventObject(UIEventType eventType, EventOnMessage callback, object refObj = null)
	{
		UIEventObject newObj = new UIEventObject();
		newObj.eventType = eventType;
		newObj.SetCallback(callback, refObj);
		RegEventObject(newObj);
	}
	
	public static void RegEventObject(UIEventType eventType, EventOnMessageParaInt callback, object refObj = null)
	{
		UIEventObject newObj = new UIEventObject();
		newObj.eventType = eventType;
		newObj.SetCallback(callback, refObj);
		RegEventObject(newObj);
	}
	
	public static void RegEventObject(UIEventType eventType, EventOnMessageParaStr callback, object refObj = null)
	{
		UIEventObject newObj = new UIEventObject();
		newObj.eventType = eventType;
		newObj.SetCallback(callback, refObj);
		RegEventObject(newObj);
	}

	public static void RegEventObject(UIEventType eventType, EventOnMessageParamsObj callback, object refObj = null)
	{
		UIEventObject newObj = new UIEventObject();
		newObj.eventType = eventType;
		newObj.SetCallback(callback, refObj);
		RegEventObject(newObj);
	}
	
	public static void UnRegObject(object refObj, UIEventType eventType = UIEventType._TYPE_UNKOWN_)
	{
		Instance.RemoveEventObject(refObj, eventType);
	}
	
	/// <summary>
	/// Dispatch is synchronous: every subscriber, and any events it pushes in turn, has run by the
	/// time PushEvent returns.
	/// </summary>
	public static void PushEvent(UIEventType eventId, bool isNow = true)
	{
		UIEventMessage msg = new UIEventMessage(eventId);
		Instance.EventHandle(msg);
		msg = null;
	}
	
	public static void PushEvent(UIEventType eventId, int param)
	{
		UIEventMessage msg = new UIEventMessage(eventId);
		msg.paramInt = param;
		Instance.EventHandle(msg);
		msg = null;
	}
	
	public static void PushEvent(UIEventType eventId, string param)
	{
		UIEventMessage msg = new UIEventMessage(eventId);
		msg.paramStr = param;
		Instance.EventHandle(msg);
		msg = null;
	}

	/// <summary>
	/// The caller's list object itself is handed to each subscriber, so changes a subscriber makes
	/// to it are visible to the caller and to later subscribers.
	/// </summary>
	public static void PushEvent(UIEventType eventId, IList paramObjs)
	{
		UIEventMessage msg = new UIEventMessage(eventId);
		msg.paramObjs = paramObjs;
		Instance.EventHandle(msg);
		msg = null;
	}
}
