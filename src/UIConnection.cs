/*
 * Declares a UI node whose Start and Update do nothing, so it adds no behaviour to UINodeDelegate.
 */
using UnityEngine;

public class UIConnection : UINodeDelegate
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
