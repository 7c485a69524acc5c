// Stand-in for NGUI's UICamera (small working replacement): the UI camera's event settings and the
// last touches. Events reach widgets as messages (OnClick, OnPress, ...).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// One finger or the mouse: where it is and what it pressed.
	/// </summary>
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
	}

	static List<UICamera> mList = new List<UICamera>();
	static Dictionary<int, MouseOrTouch> mTouches = new Dictionary<int, MouseOrTouch>();

	public bool useMouse = true;
	public bool useTouch = true;

	/// <summary>
	/// Id of the touch that the event being handled comes from (-1 for the left mouse button).
	/// </summary>
	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch = null;
	public static Vector2 lastTouchPosition = Vector2.zero;

	/// <summary>
	/// The camera of the first enabled UICamera.
	/// </summary>
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera c in mList)
				if (c != null && c.enabled && c.gameObject.activeInHierarchy) return c.GetComponent<Camera>();
			return null;
		}
	}

	/// <summary>
	/// The state of the given touch, made on first use.
	/// </summary>
	public static MouseOrTouch GetTouch(int id)
	{
		MouseOrTouch touch;
		if (!mTouches.TryGetValue(id, out touch))
		{
			touch = new MouseOrTouch();
			mTouches.Add(id, touch);
		}
		return touch;
	}

	void OnEnable()
	{
		if (!mList.Contains(this)) mList.Add(this);
	}

	void OnDisable()
	{
		mList.Remove(this);
	}
}
