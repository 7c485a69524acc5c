// Stand-in for the native dialog and web view plug-in (not rebuilt): there is no native UI here, so
// what would be shown is written to the log, and no button press or close is ever reported back.
using UnityEngine;

public static class NativeUI
{
	public static void ShowNativeDialogView(string title, string message, string[] buttons, int buttonCount, string callbackObjectName, string callbackMethodName)
	{
		Debug.Log("[NativeUI] dialog '" + title + "': " + message + " [" + string.Join(", ", buttons ?? new string[0]) + "]");
	}

	public static void ShowNativeFullScreenWebView(string url, string callbackObjectName = null, string callbackMethodName = null)
	{
		Debug.Log("[NativeUI] full screen web view: " + url);
	}

	public static void ShowNativeBoundWebView(string url, string callbackObjectName, string callbackMethodName, float x, float y, float width, float height)
	{
		Debug.Log("[NativeUI] web view: " + url);
	}

	public static void HideNativeBoundWebView()
	{
	}
}
