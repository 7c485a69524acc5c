/*
 * A world-map tile for one boss event. Init stores the world map, event record and state, turns on
 * the object for that state, loads both textures, and fills the title, reward and power labels. A
 * click opens the quest detail menu only in the unlocked state.
 */
using UnityEngine;

public class UIBossEventItem : MonoBehaviour
{
    public UITexture _levelBG;
    public UITexture _boss;
    public UILabel _title;

    public GameObject _lockState;
    public GameObject _unlockState;
    public GameObject _overdueState;
    public UILabel _powerCount;
    public UILabel _rewardVPCount;

    protected UIWorldMap _worldMap;
    protected PlayerEvent _data;
    protected BossEventItemStates _state;

    public enum BossEventItemStates
    {
        locked,
        unlocked,
        overdue
    }

    public void Init(UIWorldMap worldMap, PlayerEvent pe, BossEventItemStates state)
    {
        _worldMap = worldMap;
        _data = pe;
        _state = state;

        // Only one of the three state objects is active, matching the state passed in.
        _lockState.SetActive(_state == BossEventItemStates.locked);
        _unlockState.SetActive(_state == BossEventItemStates.unlocked);
        _overdueState.SetActive(_state == BossEventItemStates.overdue);

        _levelBG.mainTexture = EWDataManager.Instance.LoadData(_data._bgPath) as Texture2D;
        _boss.mainTexture = EWDataManager.Instance.LoadData(_data._fgPath) as Texture2D;
        _title.text = Localization.instance.Get(_data.MissionData._mapNameId);
        _rewardVPCount.text = _data._vpReward.ToString();
        _powerCount.text = _data._powerCost.ToString();
    }

    void OnClick()
    {
        // Locked and overdue tiles ignore clicks.
        if (_state == BossEventItemStates.unlocked)
        {
            _worldMap.OpenQuestDetailMenu(LevelManager.Categorys.BossEvent, string.Empty, _data._id, _data._missionID);
        }
    }
}
