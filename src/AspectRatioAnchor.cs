/*
 * Each frame, shrinks the object's x and y scale by screenAspect/aspectRatio when the screen is
 * narrower than aspectRatio. For example, 4:3 against 1.5 gives 0.889; z always stays 1.
 */
using UnityEngine;

public class AspectRatioAnchor : MonoBehaviour
{
	public float aspectRatio = 1.5f;

	private Transform _transform;

	private Transform trans
	{
		get
		{
			if (this._transform == null)
			{
				this._transform = base.gameObject.transform;
			}
			return this._transform;
		}
	}

	private void Update()
	{
		float screenAspect = (float)Screen.width / (float)Screen.height;
		Vector3 one = Vector3.one;
		if (screenAspect < this.aspectRatio)
		{
			one.x = (one.y = screenAspect / this.aspectRatio);
		}
		this.trans.localScale = one;
	}
}
