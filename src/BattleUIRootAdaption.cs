/*
 * Fits an NGUI UIRoot to the screen for the battle UI and takes the screen over from the town UI.
 * Awake sets the root's manual height from the aspect ratio. While this object is enabled, the
 * town UI camera is off and the fps_panel sits under this object's Camera child. Disabling turns
 * the town camera back on, but only GoBackToTownUiNode moves the panel back.
 */
using System.Collections;
using UnityEngine;

public class BattleUIRootAdaption : MonoBehaviour
{
	public int manualWidth = 960;

	public int manualHeight = 640;

	private void Awake()
	{
		UIRoot uiRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
		// With no UIRoot above this object nothing changes, and a ratio below the last threshold
		// leaves the root's height as it was.
		if (!(uiRoot == null))
		{
			float targetAspect = (float)manualWidth / (float)manualHeight;
			float screenAspect = (float)Screen.width / (float)Screen.height;
			// Adding 0.01 makes a ratio equal to a threshold count as above it. With 960x640 the
			// target is 1.5: 1920x1080 gives about 1.788 and keeps 640, while 1024x768 gives about
			// 1.343 and falls through to 768.
			screenAspect += 0.01f;
			if (screenAspect > targetAspect)
			{
				uiRoot.manualHeight = manualHeight;
			}
			else if (screenAspect > 1.777999997138977)
			{
				uiRoot.manualHeight = 720;
			}
			else if (screenAspect > 1.5999999046325684)
			{
				uiRoot.manualHeight = 800;
			}
			else if (screenAspect > 1.5)
			{
				uiRoot.manualHeight = 640;
			}
			else if (screenAspect > 1.3329999446868896)
			{
				uiRoot.manualHeight = 768;
			}
		}
	}

	private void OnEnable()
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.transform.FindChild("Camera").camera.enabled = false;
			UIManager.Instance.transform.FindChild("Camera").GetComponent<UICamera>().enabled = false;
			MoveToBattleUiNode();
		}
	}

	private void OnDisable()
	{
		if (UIManager.Instance != null)
		{
			UIManager.Instance.transform.FindChild("Camera").camera.enabled = true;
			UIManager.Instance.transform.FindChild("Camera").GetComponent<UICamera>().enabled = true;
		}
	}

	public void MoveToBattleUiNode()
	{
		// UIManager.Instance is used without a null check here, so callers other than OnEnable
		// must make sure it exists.
		Transform transform = UIManager.Instance.transform.FindChild("Camera/fps_panel");
		if (transform != null)
		{
			bool activeSelf = transform.gameObject.activeSelf;
			transform.parent = base.transform.FindChild("Camera");
			transform.localPosition = Vector3.zero;
			if (activeSelf)
			{
				StartCoroutine(DelayActive(transform.gameObject));
			}
		}
	}

	public void GoBackToTownUiNode()
	{
		Transform transform = base.transform.FindChild("Camera/fps_panel");
		if (transform != null)
		{
			bool activeSelf = transform.gameObject.activeSelf;
			transform.parent = UIManager.Instance.transform.FindChild("Camera");
			transform.localPosition = Vector3.zero;
			if (activeSelf)
			{
				StartCoroutine(DelayActive(transform.gameObject));
			}
		}
	}

	/// <summary>
	/// Hides the panel and shows it again 0.1 seconds later. The coroutine runs on this component,
	/// so this object must stay active for that time.
	/// </summary>
	private IEnumerator DelayActive(GameObject obj)
	{
		obj.SetActive(value: false);
		yield return new WaitForSeconds(0.1f);
		obj.SetActive(value: true);
	}
}
