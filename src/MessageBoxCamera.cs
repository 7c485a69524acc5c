/*
 * Keeps a scene-wide handle to the object that message boxes are parented under. It prefers an
 * assigned, enabled test camera and otherwise falls back to the battle HUD's hierarchy.
 */
using UnityEngine;

public class MessageBoxCamera : MonoBehaviour
{
    public Camera _uiCamera;             //用于测试MessageBox的UI Camera

    private static MessageBoxCamera _instance = null;
    public static MessageBoxCamera Instance
    {
        get
        {
            // Searches the scene again when the cached reference is missing or its object has been
            // destroyed, which Unity reports as null.
            if (_instance == null || !_instance)
            {
                _instance = GameObject.FindObjectOfType(typeof(MessageBoxCamera)) as MessageBoxCamera;
            }

            return _instance;
        }
    }

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public GameObject GetCurUICameraObj()
    {
        if (null != _uiCamera && _uiCamera.enabled)  
        {
            return _uiCamera.gameObject;
        }

        if (null != BattleHudManager.Instance)
        {
            // Without an enabled test camera, the HUD manager's grandparent object serves as the
            // UI root.
            return BattleHudManager.Instance.transform.parent.parent.gameObject;
        }

        LoggerSingleton<AppLogger>.Info("MsgBoxError: Can't find any ui camera!");
        return null;
    }
}
