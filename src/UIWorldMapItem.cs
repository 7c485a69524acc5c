/*
 * Manages one chapter node on the world map. Awake sorts the direct children into normal story
 * slots, named by a number, and random-mission slots, whose names start with "r", and hides them
 * all. Init waits for the chapter's asset bundle through a downloading HUD when needed. It then
 * shows and fills each numeric slot whose name matches a story's _order. UpdateRandomStory shows
 * one random slot for a timed mission, and Update counts it down until expiry hides it. Clicks
 * open quest details through UIWorldMap, and the tutorial helpers find or lock slots.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIWorldMapItem : MonoBehaviour
{
    public UIDownloadingHUD downloadHudPrefab;
    private UIDownloadingHUD downloadHud;

    private UIWorldMap _uiWorldMap;

    private PlayerChapter _playerChapterData;
    public PlayerChapter PlayerChapterData { get { return _playerChapterData; } }

    private List<PlayerStory> _playerStoryList;
    public List<PlayerStory> PlayerStoryList { get { return _playerStoryList; } }

    // for random mission
    private List<GameObject> _fireEffectList = new List<GameObject>();
    /// <summary>
    /// Random-mission state set in UpdateRandomStory from this chapter's entry in RandomStoryData.
    /// </summary>
    private string _randomMissionId;
    private DateTime _randomMissionTime;
    private GameObject _randomMissionObj;
    private UILabel _randomTimeLabel;
    private bool _isEnableRandomMission;
    public bool IsEnableRandomMission { get { return _isEnableRandomMission; } }

    /// <summary>
    /// Filled only in Awake from direct children.
    /// </summary>
    List<Transform> normalStories = new List<Transform>();
    List<Transform> randomStories = new List<Transform>();

    void Awake()
    {
        InitNormalStoryObjects();
        InitRandomStoryobjects();
    }

    void InitNormalStoryObjects()
    {
        foreach(Transform t in transform)
        {
            // Only numeric names become normal slots; names starting with r are left to
            // InitRandomStoryobjects, and other children are ignored.
            if (t.name == "bg" || t.name == "title")
                continue;

            int orderIndex = 0;
            if(int.TryParse(t.name, out orderIndex))
            {
                normalStories.Add(t);
                t.gameObject.SetActive(false);
            }
        }
    }

    void InitRandomStoryobjects()
    {
        foreach (Transform t in transform)
        {
            if (t.name == "bg" || t.name == "title")
                continue;

            if (t.name.StartsWith("r"))
            {
                randomStories.Add(t);
                t.gameObject.SetActive(false);
            }
        }
    }

    public void Init(UIWorldMap wp, PlayerChapter pc, List<PlayerStory> psl, Action refreshCallback)
    {
        string assetName = pc._assetName;
        // Until the chapter's bundle download finishes nothing else is set up. The HUD's
        // completion callback reruns Init with the same data and a null callback, then destroys
        // the HUD and calls refreshCallback.
        if (!string.IsNullOrEmpty(assetName) && !AssetBundlesManager.Instance.IsAutoDownloadTaskDone(assetName))
        {
            // Reuses an existing HUD, so repeated Init calls during a download add no more
            // children.
            if (downloadHud == null)
            {
                GameObject go = NGUITools.AddChild(this.gameObject, downloadHudPrefab.gameObject);
                downloadHud = go.GetComponent<UIDownloadingHUD>();
            }
            
            downloadHud.StartProgressUI(assetName, delegate
                {
                    Init(wp, pc, psl, null);
                    Destroy(downloadHud.gameObject);
                    downloadHud = null;
                    if (refreshCallback != null)
                        refreshCallback();
                }
            );

            return;
        }

        _uiWorldMap = wp;

        transform.FindChild("title").GetComponent<UILabel>().text = Localization.instance.Get(pc._nameId);

        _playerChapterData = pc;
        _playerStoryList = psl;
        // Sorts in place by ascending _order, which reorders the caller's list.
        _playerStoryList.Sort(delegate(PlayerStory x, PlayerStory y)
            {
                return x._order - y._order;
            }
        );

        // A slot is shown only when some story's _order equals its name; for example, slot "3"
        // matches a story with _order 3. Unmatched slots are hidden.
        foreach(Transform t in normalStories)
        {
            PlayerStory pms = null;
            foreach (PlayerStory ms in _playerStoryList)
            {
                if (t.name == ms._order.ToString())
                {
                    pms = ms;
                    break;
                }
            }

            bool isActive = pms != null;
            t.gameObject.SetActive(isActive);
            if(isActive)
            {
                InitOneStory(t, pms.MissionData, pms._state);
            }
        }

        UpdateRandomStory();
    }

    public void UpdateRandomStory()
    {
        // 每次符火回来都要重新计算效果
        _fireEffectList.Clear();

        // 先把随机let都隐藏了, 下面再更新
        foreach (Transform t in randomStories)
        {
            t.gameObject.SetActive(false);
        }

        // Before story chapter_1_5 is passed, the random slots stay hidden.
        if (PlayerTaskManager.Instance.GetPlayerStory("chapter_1_5").IsPassed() == false)
            return;
        
        Hashtable table = PlayerAccountManager.Instance.accountInfo.curRoleInfo.RandomStoryData;
        // The entry is an ArrayList: element 0 is the mission id and element 2 a timestamp
        // converted to the expiry. The mission is enabled only while that expiry is after server
        // time.
        if(table.ContainsKey(_playerChapterData._id))
        {
            ArrayList array = table[_playerChapterData._id] as ArrayList;
            _randomMissionId = array[0].ToString();

            double ticktime = double.Parse(array[2].ToString());
            _randomMissionTime = Timer.ConvertTimestampToDatetime(ticktime);
            _isEnableRandomMission = _randomMissionTime > Timer.ServerTime;
            
            // 随机到active的let就显示
            if(_isEnableRandomMission)
            {
                // Picks a slot by taking a random number modulo the slot count.
                int idx = UnityEngine.Random.Range(0, 10000) % randomStories.Count;
                _randomMissionObj = randomStories[idx].gameObject;
                _randomMissionObj.SetActive(true);
                MissionDisplayData mdd = PlayerTaskManager.Instance.GetMissionDisplayData(_randomMissionId);
                InitOneStory(_randomMissionObj.transform, mdd, PlayerStory.States.IsNew);

                // 隐藏掉时间文字, 走倒计时
                _randomTimeLabel = _randomMissionObj.transform.FindChild("level_name").GetComponent<UILabel>();
                // Writes the countdown at once instead of waiting for the next Update.
                UpdateTime();
            }
        }
    }

    void UpdateTime()
    {
        // Called every frame. Once the expiry passes, it disables the mission and hides its slot,
        // and later calls do nothing until UpdateRandomStory runs again.
        if (_isEnableRandomMission)
        {
            if(_randomMissionTime <= Timer.ServerTime)
            {
                _isEnableRandomMission = false;
                _randomMissionObj.SetActive(false);
            }
            else
            {
                _randomTimeLabel.text = Timer.GetRemainingTimeString(_randomMissionTime);
            }
        }
    }

    void Update()
    {
        UpdateTime();
    }

    void InitOneStory(Transform t, MissionDisplayData mdd, PlayerStory.States state)
    {
        // Null display data leaves the slot as it is apart from its active state.
        if(mdd != null)
        {
            if (state == PlayerStory.States.Locked)
            {
                t.GetComponent<UITexture>().shader = Shader.Find("Hidden/Unlit/Transparent Colored Gray 1");
            }

            if (t.FindChild("halo") != null)
                t.FindChild("halo").gameObject.SetActive(state == PlayerStory.States.IsNew);

            if (t.FindChild("fire") != null)
            {
                GameObject go = t.FindChild("fire").gameObject;
                // The IndexOf check keeps each fire object in the list only once.
                if (_fireEffectList.IndexOf(go) < 0)
                    _fireEffectList.Add(go);

                go.SetActive(state == PlayerStory.States.IsNew);
            }

            t.GetComponent<UITexture>().mainTexture = EWDataManager.Instance.LoadData(mdd._iconPath) as Texture2D;
            t.FindChild("level_name").GetComponent<UILabel>().text = Localization.instance.Get(mdd._mapNameId);
            t.FindChild("new").GetComponent<UILabel>().text = state == PlayerStory.States.IsNew ? Localization.instance.Get("IDS_NEW_MC") : string.Empty;
            // Locked stories get a gray shader and a disabled button; the halo, fire and "new"
            // text appear only for IsNew.
            t.GetComponent<UIButton>().isEnabled = state == PlayerStory.States.Locked ? false : true;
        }
    }

    public void OnClickButton(GameObject obj)
    {
        // 随机任务
        if(obj.name.StartsWith("r"))
        {
            _uiWorldMap.OpenQuestDetailMenu(LevelManager.Categorys.RandomMission, _playerChapterData._id, string.Empty, _randomMissionId);

            Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenSelectStory, new object[] { _playerChapterData._id });
        }
        // 常规任务
        else
        {
            int orderIndex = int.Parse(obj.name);
            _playerStoryList.Sort(delegate(PlayerStory x, PlayerStory y)
                {
                    return x._order - y._order;
                }
            );
            // Binary search over the re-sorted list, comparing orderIndex with each story's
            // _order. A negative index means no story has that order, and nothing opens.
            int index = UIUtils.BinarySearch<PlayerStory>(_playerStoryList, null, delegate(PlayerStory x, PlayerStory y)
                {
                    return orderIndex - y._order;
                }
            );

            if (index >= 0)
            {
                PlayerStory pms = _playerStoryList[index];

                _uiWorldMap.OpenQuestDetailMenu(LevelManager.Categorys.PlayerStory, pms._chapterID, pms._id, pms._missionID);
                
                Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenSelectStory, new object[] { pms._id });
            }
        }
    }

    public void SetFireEnable(bool isEnable)
    {
        foreach(GameObject go in _fireEffectList)
        {
            // Fire objects whose parent slot is inactive in the hierarchy are left as they are.
            if(go.transform.parent.gameObject.activeInHierarchy == true)
            {
                go.SetActive(isEnable);
            }
        }
    }
    
    public Transform LockStory(string storyId)
    {
        Transform lockedTransform = null;
        PlayerStory ps = PlayerTaskManager.Instance.GetPlayerStory(storyId);

        // Disables the collider of every other normal slot that has one and leaves the matching
        // slot's collider unchanged. Names that fail to parse count as order 0, and the last match
        // is returned.
        foreach (Transform t in normalStories)
        {
            int orderIndex = 0;
            int.TryParse(t.name, out orderIndex);

            if (orderIndex == ps._order)
            {
                lockedTransform = t;
            }
            else if (t.collider != null)
            {
                t.collider.enabled = false;
            }
        }

        return lockedTransform;
    }

    public Transform IndicateStory(string storyId)
    {
        Transform focusTransform = null;
        PlayerStory ps = PlayerTaskManager.Instance.GetPlayerStory(storyId);

        // Returns the first normal slot whose name parses to the story's _order, or null.
        foreach (Transform t in normalStories)
        {
            int orderIndex = 0;
            int.TryParse(t.name, out orderIndex);

            if (orderIndex == ps._order)
            {
                focusTransform = t;
                break;
            }
        }

        return focusTransform;
    }

    public Transform IndicateRareMission()
    {
        Transform focusTransform = null;

        // Returns the first random slot that is itself active, which after UpdateRandomStory is
        // the chosen mission slot, or null.
        foreach (Transform t in randomStories)
        {
            if (t.gameObject.activeSelf)
            {
                focusTransform = t;
                break;
            }
        }

        return focusTransform;
    }
}
