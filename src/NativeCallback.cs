using UnityEngine;

public class NativeCallback : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Closes the native bound web view when server news is dismissed.
    /// </summary>
    private void OnCloseServerNews()
    {
        NativeUI.HideNativeBoundWebView();
    }
}
