/*
 * On Awake, adjusts the parent UIRoot's manual height so the design width fits narrower screens.
 * Example: design 960x640 (aspect 1.5) on 1024x768 (aspect 1.33) gives round(960/1024*768) = 720;
 * screens at least as wide keep 640.
 */
using System;
using UnityEngine;

public class AdaptiveUIRoot : MonoBehaviour
{
	private UIRoot _uiRoot;

	public int manualWidth = 960;

	public int manualHeight = 640;

	private void Awake()
	{
		this.Adaptive();
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void Adaptive()
	{
		this._uiRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
		// With no UIRoot among the parents, nothing is adjusted.
		if (this._uiRoot == null)
		{
			return;
		}
		float designAspect = (float)this.manualWidth / (float)this.manualHeight;
		float screenAspect = (float)Screen.width / (float)Screen.height;
		if (screenAspect < designAspect)
		{
			this._uiRoot.manualHeight = Mathf.RoundToInt(Convert.ToSingle(this.manualWidth) / (float)Screen.width * (float)Screen.height);
		}
		else
		{
			this._uiRoot.manualHeight = this.manualHeight;
		}
	}
}
