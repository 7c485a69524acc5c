/*
 * Shows or hides this object's parent panel on ACTIVE_BOSS_INFO and writes the localized boss name
 * into each child label; Start hides it.
 */
using UnityEngine;

public class BossInfoManager : MonoBehaviour
{
    
    private GameObject _root;
    public UILabel[] _label;
    private void Awake()
    {
        ManagerEventDispatcher.RegCommon("ACTIVE_BOSS_INFO", SetUIActive);
    }
    
    private void Start()
    {
        SetUIActive(false);
    }

    private object[] SetUIActive(params object[] options)
    {
        // The root and labels are looked up on the first call, replacing any assigned labels.
        // Start passes one option, and options[1] is read only when the first option is true.
        if (_root == null)
        {
            _root = transform.parent.gameObject;
            _label = _root.GetComponentsInChildren<UILabel>();
        }
        _root.SetActive((bool)options[0]);
        if ((bool)options[0] && options[1] != null)
        {
            string bossName = (string)options[1];
            bossName = Localization.instance.Get(bossName);
            for (int i = 0; i < _label.Length; i++) _label[i].text = bossName;
        }
        return null;
    }
    
    private void OnDestroy()
    {
        ManagerEventDispatcher.UnRegCommon("ACTIVE_BOSS_INFO", SetUIActive);
    }
}
