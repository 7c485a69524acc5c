using UnityEngine;
using System.Collections;

/// <summary>
/// Shows a picture from the web texture host (AssetBundlesConfig.WebtextureAddressPrefix) on the
/// UITexture of the same object. The picture named by targetWebTextureName is downloaded while
/// the texture is active and enabled, again whenever the name changes; InactiveWebTexture drops
/// it.
/// </summary>
public class WebTexture : MonoBehaviour
{
	private class Logger : LoggerSingleton<Logger>
	{
		public Logger() { SetLoggerName("WebTexture"); }
	}

	public string targetWebTextureName;

	UITexture _uiTexture;
	Texture2D _downloaded;
	string _shownName;
	string _loadingName;
	bool _isActive = true;

	UITexture uiTexture
	{
		get
		{
			if (_uiTexture == null)
			{
				_uiTexture = GetComponent<UITexture>();
			}
			return _uiTexture;
		}
	}

	public void ActiveWebTexture()
	{
		_isActive = true;
		Refresh();
	}

	/// <summary>
	/// Stops a running download and releases the shown picture.
	/// </summary>
	public void InactiveWebTexture()
	{
		_isActive = false;
		StopAllCoroutines();
		_loadingName = null;
		_shownName = null;
		if (uiTexture != null)
		{
			uiTexture.mainTexture = null;
		}
		if (_downloaded != null)
		{
			Destroy(_downloaded);
			_downloaded = null;
		}
	}

	void OnEnable()
	{
		// A download cut short by deactivation starts again.
		_loadingName = null;
		Refresh();
	}

	void Update()
	{
		Refresh();
	}

	void OnDestroy()
	{
		if (_downloaded != null)
		{
			Destroy(_downloaded);
			_downloaded = null;
		}
	}

	void Refresh()
	{
		if (!_isActive || !gameObject.activeInHierarchy || string.IsNullOrEmpty(targetWebTextureName))
		{
			return;
		}
		if (targetWebTextureName == _shownName || targetWebTextureName == _loadingName)
		{
			return;
		}
		StopAllCoroutines();
		_loadingName = targetWebTextureName;
		StartCoroutine(Download(targetWebTextureName));
	}

	IEnumerator Download(string textureName)
	{
		string url = AssetBundlesConfig.WebtextureAddressPrefix + "/" + textureName;
		WWW www = new WWW(url);
		yield return www;

		// A newer name or InactiveWebTexture makes this download stale.
		if (_loadingName != textureName)
		{
			yield break;
		}
		_loadingName = null;

		if (!string.IsNullOrEmpty(www.error))
		{
			Logger.Warn("Failed to download " + url + ": " + www.error);
			// Not retried until the name changes or the texture is activated again.
			_shownName = textureName;
			yield break;
		}

		Texture2D texture = www.texture;
		if (_downloaded != null)
		{
			Destroy(_downloaded);
		}
		_downloaded = texture;
		_shownName = textureName;
		if (uiTexture != null)
		{
			uiTexture.mainTexture = texture;
		}
	}
}
