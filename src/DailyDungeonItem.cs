/*
 * A world-map tile for one daily dungeon. Init stores the world map and dungeon record, reads the
 * cooldown seconds and remaining run count from the hashtable, and fills the background, run-count
 * label and optional promotion label. Update redraws the labels every frame and clears the
 * cooldown flag once server time passes the stored end time. OnClick then picks the cooldown
 * message, the quest detail menu or the limit message from that state, and relies on Init having
 * set the world map and dungeon record.
 */
using UnityEngine;
using System;
using System.Collections;

public class DailyDungeonItem : MonoBehaviour
{
    public UITexture _bgTexture;
    public UILabel _coolDownTimeLabel;
    public UILabel _cooldDownTipsLabel;
    public UILabel _timeLeftLabel;
    public UILabel _promotionLabel;

    private UIWorldMap _uiWorldMap;  
    private PlayerDailyDungeon _playerDailyDungeonData;
    private bool _showCoolDownTime = false;
    private DateTime _coolDownEndTime;
    private int _remainCount;

    public PlayerDailyDungeon PlayerDailyDungeonData
    {
        get
        {
            return _playerDailyDungeonData;
        }
    }

    void Start()
    {
    }

    void Update()
    {
        RefreshLabel();

        if (_showCoolDownTime)
        {
            // RefreshLabel runs before this check, so the switch from the countdown back to the
            // run-count label appears one frame after the flag drops.
            if (_coolDownEndTime < Timer.ServerTime)
            {
                _showCoolDownTime = false;
            }
        }
    }


    public void OnClick()
    {
        if (_showCoolDownTime)
        {
           _uiWorldMap.ShowDailyDungeonNotReadyMessageBox(_playerDailyDungeonData, _coolDownEndTime);
        }
        else
        {
            // When runs remain but the dungeon's assets are not ready, the click does nothing
            // here.
            if(_remainCount > 0)
            {
                if(_uiWorldMap.IsAllAssetsReady(_playerDailyDungeonData._assetName))
                {
                    _uiWorldMap.OpenQuestDetailMenu(LevelManager.Categorys.DailyDungeon, string.Empty, _playerDailyDungeonData._id, _playerDailyDungeonData._missionID);
                }
            }
            else
            {
                _uiWorldMap.ShowDailyDungeonLimitMessageBox(_playerDailyDungeonData);
            }
        }
    }

    public void Init(UIWorldMap wm, PlayerDailyDungeon pdd, Hashtable pddHt)
    {
        _uiWorldMap = wm;
        _playerDailyDungeonData = pdd;
        _bgTexture.mainTexture = EWDataManager.Instance.LoadData(pdd._bgPath) as Texture2D;

        // Unboxing needs the exact boxed type, so the hashtable must hold doubles here; any other
        // boxed numeric type throws InvalidCastException.
        double kSeconds = (double)pddHt["cooldown_time"];
        _coolDownEndTime = Timer.ServerTime.AddSeconds(kSeconds);

        // The double is truncated toward zero, so 2.9 becomes 2.
        _remainCount = (int)((double)pddHt["remain_count"]);

        // Anything up to 0.1 seconds counts as no cooldown. For example, 0.05 leaves the countdown
        // hidden, while 5 shows it until server time passes the end time.
        _showCoolDownTime = kSeconds > 0.1f;

        string timeLeftKey;
        // Only counts above one use the plural key, so 0 and 1 both use the singular text.
        if(_remainCount > 1)
        {
            timeLeftKey = "IDS_DAILY_DUNGEON_TIMES_LEFT";
        }
        else
        {
            timeLeftKey = "IDS_DAILY_DUNGEON_TIME_LEFT";
        }
        _timeLeftLabel.text = string.Format(Localization.instance.Get(timeLeftKey), _remainCount); 
        // Red marks an exhausted dungeon; any positive count is green.
        _timeLeftLabel.color = _remainCount == 0 ? Color.red : Color.green;       

        RefreshLabel(); 

        DailyDungeonBonusData dungeonData = LiveOpsManager.Instance.GetCurDailyDungeonDataByDungeonType(pdd._type);
        if (dungeonData == null)
            _promotionLabel.gameObject.SetActive(false);
        else
        {
            _promotionLabel.gameObject.SetActive(true);

            float multiplier = 0;
            // Sc dungeons show the sc multiplier and Exp dungeons the exp multiplier. Every other
            // type falls to the loot-rate multiplier.
            switch (pdd._type)
            {
                case PlayerDailyDungeon.DungeonTypes.Sc:
                    multiplier = dungeonData._scMultiplier;
                    break;
                case PlayerDailyDungeon.DungeonTypes.Exp:
                    multiplier = dungeonData._expMultiplier;
                    break;
                default:
                    multiplier = dungeonData._lootRateMultiplier;
                    break;
            }            
            string promo = Localization.instance.Get(dungeonData._promtionTextKey);
            // The multiplier's string form fills placeholder {0} of the localized promotion text.
            _promotionLabel.text = string.Format(promo, multiplier.ToString());
        }
    }

    /// <summary>
    /// In cooldown, the countdown and tips labels are shown and the run-count label is hidden;
    /// otherwise the reverse. The enabled checks only flip a label when its state differs.
    /// </summary>
    void RefreshLabel()
    {
        if (_showCoolDownTime)
        {
            if (!_coolDownTimeLabel.enabled)
            {
                _coolDownTimeLabel.enabled = true;
                _cooldDownTipsLabel.enabled = true;
            }
            if (_timeLeftLabel.enabled)
            {
                _timeLeftLabel.enabled = false;
            }

            _coolDownTimeLabel.text = Timer.GetRemainingTimeString(_coolDownEndTime);
        }
        else
        {
            if (_coolDownTimeLabel.enabled)
            {
                _coolDownTimeLabel.enabled = false;
                _cooldDownTipsLabel.enabled = false;
            }
            if (!_timeLeftLabel.enabled)
            {
                _timeLeftLabel.enabled = true;
            }
        }
    }
}
