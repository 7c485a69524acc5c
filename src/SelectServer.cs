/*
 * Opens the "UISelectServer" UI node when the scene starts.
 */
using UnityEngine;

public class SelectServer : MonoBehaviour
{
    void Start()
    {
        UIManager.Instance.OpenUINode( "UISelectServer" );
    }
}
