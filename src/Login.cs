/*
 * Opens the "LoginMain" UI node when the login scene starts.
 */
using UnityEngine;

public class Login : MonoBehaviour
{
    void Start()
    {
        UIManager.Instance.OpenUINode( "LoginMain" );
    }
}
