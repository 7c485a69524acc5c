using UnityEngine;

/// <summary>
/// UI显示公告
/// </summary>
public class UINotice : UINodeDelegate
{
	public UIWidget		_webViewBox;
	
	public Camera		_worldCamera;
	public string		_defaultURL = string.Empty;
	
	void Start()
	{
		ShowWebView();                                              
	}
	                        
	void Update()                
	{                                                                                        
	}
	                       
	/// <summary>
	/// Shows the web view.
	/// </summary>
	public void ShowWebView()
	{
		ShowWebView(_defaultURL);
	}
	
	/// <summary>
	/// Shows the web view.
	/// </summary>
	public void ShowWebView(string url)
	{
		Vector3 pos = _worldCamera.WorldToScreenPoint(_webViewBox.transform.position);
		// Screen points start at the bottom left; flipping y measures from the top instead. For
		// example, y 200 on a screen 1080 high becomes 880.
		pos.y = Screen.height - pos.y;
		// The frame is placed at the box's flipped screen position and takes the box's width and
		// height as its size.
		NativeUI.ShowNativeBoundWebView(url, "UINotice", "WebViewOnClick",
			pos.x, pos.y,
				_webViewBox.width, _webViewBox.height);
	}
	
	
	/// <summary>
	/// Handles a click on the web view.
	/// </summary>
	public void WebViewOnClick()
	{
		// This runs the same steps in the same order as Message_OKButton.
		NativeUI.HideNativeBoundWebView();
		
		// Play sound
		SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
		
		// Close node
		UIManager.Instance.CloseTopNode("UINotice");
		
		// Try to pop my login rewards
		Singleton<UILoginRewardManager>.Instance.AutoPopLoginRewards();
	}
	
	/// <summary>
	/// Handles the OK button.
	/// </summary>
	private void Message_OKButton()
	{
		NativeUI.HideNativeBoundWebView();
		
		// Play sound
		SoundManager.Instance.PlaySoundEffect("sfx_menu_back");
		
		// Close node
		UIManager.Instance.CloseTopNode("UINotice");
			
		// Try to pop my login rewards
		Singleton<UILoginRewardManager>.Instance.AutoPopLoginRewards();

	}
}
