// Stand-in for NGUI's UIRoot (small working replacement): the top of a UI tree; it scales the tree
// so that activeHeight UI units span the screen's height.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
	}

	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;

	/// <summary>
	/// Height of the screen in UI units.
	/// </summary>
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.FixedSize) return Mathf.Max(manualHeight, 2);
			return Mathf.Max(Screen.height, 2);
		}
	}

	/// <summary>
	/// UI units per screen pixel.
	/// </summary>
	public float pixelSizeAdjustment
	{
		get { return Screen.height > 0 ? (float)activeHeight / Screen.height : 1f; }
	}

	protected virtual void Start()
	{
		UpdateScale();
	}

	protected virtual void Update()
	{
		UpdateScale();
	}

	void UpdateScale()
	{
		float s = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (Mathf.Abs(ls.x - s) > 1e-7f || Mathf.Abs(ls.y - s) > 1e-7f || Mathf.Abs(ls.z - s) > 1e-7f)
			transform.localScale = new Vector3(s, s, s);
	}
}
