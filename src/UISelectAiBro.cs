/*
 * Runs the AiBro picker shown before a mission. Init reads LevelManager.AiBroListHashTable, sorts
 * the ids, keeps at most six and binds them to card slots, then uses the tutorial state to decide
 * whether playing with an AiBro is allowed. OnFight stores the chosen id in
 * LevelManager.CurrentAiBroId, while OnSoloFight clears it. Both then call DoFight, which checks
 * stamina or boss power before calling UIWorldMap.Fight. Callers set the chapter, story and
 * mission ids and the callbacks before showing the panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UISelectAiBro : MonoBehaviour
{
    /// <summary>
    /// Both the number of cards and the cap on listed ids; _aiBroItemCards must hold at least this
    /// many entries, since the loops index cards 0 to 5.
    /// </summary>
    const int aiBroMax = 6;
    public GameObject _uiAiBroMenuObj;
    public UITweener _showAnim;
    public UIButton _fightButton;
    public UIButton _soloFightButton;
    public UIButton _closeButton;
    public UIToggle _uiKeepMeToggle;
    public GameObject _unlockTips;
    public UIAiBroItem[] _aiBroItemCards;

    string _curSelectChapterId;
    string _curSelectStoryOrLikeThisId;
    string _curSelectMissionId;
    /// <summary>
    /// Sorted ids, where index i belongs to card i; OnFight relies on this pairing to turn a
    /// toggled card back into an id.
    /// </summary>
    List<string> _aiBroIdList = new List<string>();

    public string CurSelectChapterId
    {
        get { return _curSelectChapterId; }
        set { _curSelectChapterId = value; }
    }

    public string CurSelectStoryOrLikeThisId
    {
        get { return _curSelectStoryOrLikeThisId; }
        set { _curSelectStoryOrLikeThisId = value; }
    }

    public string CurSelectMissionId
    {
        get { return _curSelectMissionId; }
        set { _curSelectMissionId = value; }
    }

    public Action OnFightCallBack { get; set; }

    public Action OnShowCallBack { get; set; }

    public Action OnBackCallBack { get; set; }

    public Action OnCloseCallBack { get; set; }

    /// <summary>
    /// Snaps the show tween to its start and disables Fight until a card is chosen.
    /// </summary>
    public void Reset()
    {
        _showAnim.Sample(0.0f, true);
        _fightButton.isEnabled = false;
    }
    public void Init()
    {
        _soloFightButton.isEnabled = true;
        _closeButton.isEnabled = true;
        _uiAiBroMenuObj.SetActive(true);
        _showAnim.Sample(0.0f, true);
        _aiBroIdList.Clear();

        // With a null table the list stays empty, so the sort comparer below never runs.
        Hashtable aiBroListHt = LevelManager.Instance.AiBroListHashTable;

        if (aiBroListHt != null)
        {
            foreach (System.Collections.DictionaryEntry de in aiBroListHt)
            {
                _aiBroIdList.Add(de.Key.ToString());
            }
        }

        // The is_friend strings are compared with y first, so the entry whose string compares
        // greater sorts first. Ties are ordered by intimacy, descending, with the stored doubles
        // cast to int; for example, 30.0 sorts before 12.0.
        _aiBroIdList.Sort(delegate(string x, string y)
        {
            Hashtable x_ht = aiBroListHt[x] as Hashtable;
            Hashtable y_ht = aiBroListHt[y] as Hashtable;
            int cmpResult = String.Compare(y_ht["is_friend"].ToString(),
                x_ht["is_friend"].ToString());
            if (cmpResult == 0)
            {
                return (int)(double)y_ht["intimacy"] - (int)(double)x_ht["intimacy"];
            }
            return cmpResult;
        });

        // With 9 ids, 3 are removed from index 6 onward, keeping the first six after sorting.
        if (_aiBroIdList.Count > aiBroMax)
        {
            _aiBroIdList.RemoveRange(aiBroMax, _aiBroIdList.Count - aiBroMax);
        }

        // Cards past the list are hidden. Every card's collider is enabled again, which undoes an
        // earlier DisablePlayWithAiBro.
        for (int i = 0; i < aiBroMax; ++i)
        {
            if (i < _aiBroIdList.Count)
            {
                _aiBroItemCards[i].gameObject.SetActive(true);
                Hashtable aiBroInfoHt = aiBroListHt[_aiBroIdList[i]] as Hashtable;
                _aiBroItemCards[i].Init(aiBroInfoHt);
            }
            else
            {
                _aiBroItemCards[i].gameObject.SetActive(false);
            }

            _aiBroItemCards[i].collider.enabled = true;
        }

        // Once the tutorial is done, the keep-me toggle is switched on only if Fight is still
        // disabled and there are ids, and the first card is toggled on.
        if (Singleton<TutorialManager>.Instance.IsCompleteTutorial("EnterMission1_4"))
        {
            if (!_fightButton.isEnabled && _aiBroIdList.Count > 0)
            {
                _uiKeepMeToggle.value = true;
            }

            if (_aiBroIdList.Count > 0)
            {
                _aiBroItemCards[0].GetComponent<UIToggle>().value = true;
            }

            if (_unlockTips != null)
            {
                _unlockTips.SetActive(false);
            }
        }
        else
        {
            // Before that tutorial is done, AiBro play is allowed only while EnterMission1_4 is
            // the active tutorial for this story; in every other case it is disabled.
            TutorialData data = Singleton<TutorialManager>.Instance.GetNeedActiveTutorial();
            if (data != null
                && data._name == "EnterMission1_4"
                && data._storyId == CurSelectStoryOrLikeThisId)
            {
                _uiKeepMeToggle.value = true;
                if (_unlockTips != null)
                {
                    _unlockTips.SetActive(false);
                }
            }
            else
            {
                DisablePlayWithAiBro();
            }
        }
        if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory)
        {
            Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnOpenAiBroMenu, new object[] { CurSelectStoryOrLikeThisId });
        }
    }

    /// <summary>
    /// The show callback runs first. A tween already set forward is rewound, so it replays instead
    /// of staying at its end.
    /// </summary>
    public void ShowForward()
    {
        if (OnShowCallBack != null)
        {
            OnShowCallBack();
        }

        if (_showAnim.direction == AnimationOrTween.Direction.Forward)
        {
            _showAnim.ResetToBeginning();
        }
        _showAnim.PlayForward();
    }

    public void ShowReverse()
    {
        _showAnim.PlayReverse();
    }

    /// <summary>
    /// Reacts only when a toggle turns on and its collider is enabled, so cards disabled by
    /// DisablePlayWithAiBro cannot enable Fight.
    /// </summary>
    public void OnClickAiBroCard(UIToggle toggle)
    {
        if (toggle.value && toggle.collider.enabled == true)
        {
            if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory)
            {
                Singleton<TutorialManager>.Instance.CheckCondition(TriggerConditions.OnSelectAiBroCard, new object[] { CurSelectStoryOrLikeThisId, toggle.name });
            }
            _fightButton.isEnabled = true;
        }
    }

    public void Hide()
    {
        _uiAiBroMenuObj.SetActive(false);
    }

    public void InitAndDelayShow()
    {
        Init();
        // Invoke finds the method by name, so the string must match ShowForward; the 0.1 s delay
        // lets Init's state settle before the tween plays.
        Invoke("ShowForward", 0.1f);
    }

    void DoFight()
    {
        // Looked up for every category but read only in the stamina branch.
        MissionDisplayData missionData = PlayerTaskManager.Instance.GetMissionDisplayData(CurSelectMissionId);

        switch (LevelManager.Instance.CurrentGameCategorys)
        {
            case LevelManager.Categorys.PlayerStory:
            case LevelManager.Categorys.RandomMission:
            case LevelManager.Categorys.DailyDungeon:
            case LevelManager.Categorys.TutorialMission:
                // The fight is allowed when stamina is at least the mission's energy cost; equal
                // values pass.
                if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.stamina.curCount >= missionData._energyCost)
                {
                    // Both fight buttons lose their colliders, so a second click cannot start
                    // another fight before this one returns.
                    _fightButton.collider.enabled = false;
                    _soloFightButton.collider.enabled = false;
                    string aiBroId = string.Empty;
                    string aiBroCharacterId = string.Empty;
                    if (!string.IsNullOrEmpty(LevelManager.Instance.CurrentAiBroId))
                    {
                        aiBroId = LevelManager.Instance.CurrentAiBroId;
                        Hashtable aiBroInfoHt = LevelManager.Instance.AiBroListHashTable[aiBroId] as Hashtable;
                        // The AiBro's role is read from its table entry; with no AiBro chosen,
                        // both ids are sent empty.
                        aiBroCharacterId = aiBroInfoHt["role"].ToString();
                    }
                    UIWorldMap.Fight(LevelManager.Instance.CurrentGameCategorys, CurSelectChapterId, CurSelectStoryOrLikeThisId, CurSelectMissionId, aiBroId, aiBroCharacterId, () =>
                    {
                        // Runs inside the completion action passed to UIWorldMap.Fight, followed
                        // by Hide.
                        if (OnFightCallBack != null)
                        {
                            OnFightCallBack();
                        }
                        Hide();
                    });
                }
                else
                {
                    UIManager.Instance.OpenNodeOnTop("UIHC2Energy");
                }

                break;

            // Boss events check bp against the event's power cost, and the event is looked up by
            // the story id.
            case LevelManager.Categorys.BossEvent:
                PlayerEvent curEvent = PlayerTaskManager.Instance.GetPlayerEvent(CurSelectStoryOrLikeThisId);

                if (PlayerAccountManager.Instance.accountInfo.curRoleInfo.bp.curCount >= curEvent._powerCost)
                {
                    _fightButton.collider.enabled = false;
                    _soloFightButton.collider.enabled = false;
                    string aiBroId = string.Empty;
                    string aiBroCharacterId = string.Empty;
                    if (!string.IsNullOrEmpty(LevelManager.Instance.CurrentAiBroId))
                    {
                        aiBroId = LevelManager.Instance.CurrentAiBroId;
                        Hashtable aiBroInfoHt = LevelManager.Instance.AiBroListHashTable[aiBroId] as Hashtable;
                        aiBroCharacterId = aiBroInfoHt["role"].ToString();
                    }
                    UIWorldMap.Fight(LevelManager.Instance.CurrentGameCategorys, CurSelectChapterId, CurSelectStoryOrLikeThisId, CurSelectMissionId, aiBroId, aiBroCharacterId, () =>
                    {
                        if (OnFightCallBack != null)
                        {
                            OnFightCallBack();
                        }
                        Hide();
                    });
                }
                else
                {
                    UIManager.Instance.OpenNodeOnTop("UIHC2BP");
                }

                // Categories not listed in the switch do nothing.
                break;
        }
    }

    public void OnSoloFight()
    {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");
        // Clearing the id makes DoFight send empty AiBro ids.
        LevelManager.Instance.CurrentAiBroId = string.Empty;

        DoFight();
    }

    public void OnFight()
    {
        SoundManager.Instance.PlaySoundEffect("sfx_menu_ok");
        if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PlayerStory)
        {
            var needActiveTutorial = Singleton<TutorialManager>.Instance.GetNeedActiveTutorial();
            if (needActiveTutorial != null &&
                needActiveTutorial._name == "EnterMission1_4" &&
                CurSelectStoryOrLikeThisId == needActiveTutorial._storyId)
            {
                PluginManager.Instance.TraceOnTutorialEvent("select fight with friend",
                    PluginManager.TutorialCatergory.PROG.ToString(),
                    PluginManager.TutorialActionId.TUTORIAL_STEP_COMPLETED.ToString(),
                    string.Empty,
                    true,
                    (int)PluginManager.TutorialId.SELECT_FIGHT_WITH_FRIEND,
                    tutorialStep: new []{"tier", "0"});
            }
        }

        // Takes the first toggled card that has an id. If none qualifies, CurrentAiBroId keeps
        // whatever value it held.
        for (int i = 0; i < aiBroMax; i++)
        {
            if (_aiBroItemCards[i].GetComponent<UIToggle>().value)
            {
                if (i < _aiBroIdList.Count)
                {
                    LevelManager.Instance.CurrentAiBroId = _aiBroIdList[i];
                    break;
                }
            }
        }
        DoFight();
    }

    public void OnClose()
    {
        Hide();

        if (OnCloseCallBack != null)
        {
            OnCloseCallBack();
        }
    }

    public void OnBack()
    {
        ShowReverse();

        if (OnBackCallBack != null)
        {
            OnBackCallBack();
        }
    }

    /// <summary>
    /// Returns the listed card with the largest PlayerPs. Because the maximum starts at 0, it
    /// returns null when no card scores above 0, and ties keep the earlier card; with 120, 300, 300
    /// the second card wins.
    /// </summary>
    public Transform GetHighestPsPlayerCard()
    {
        Transform tempCard = null;

        int maxPlayerPs = 0;

        for (int i = 0; i < _aiBroIdList.Count; ++i)
        {
            if (maxPlayerPs < _aiBroItemCards[i].PlayerPs)
            {
                maxPlayerPs = _aiBroItemCards[i].PlayerPs;
                tempCard = _aiBroItemCards[i].transform;
            }
        }
        return tempCard;
    }

    /// <summary>
    /// Turns off every card's collider and the Fight button, forces the keep-me toggle on and shows
    /// the unlock tips when present.
    /// </summary>
    public void DisablePlayWithAiBro()
    {
        for (int i = 0; i < aiBroMax; ++i)
        {
            _aiBroItemCards[i].collider.enabled = false;
        }
        _fightButton.isEnabled = false;
        _uiKeepMeToggle.value = true;

        if (_unlockTips != null)
        {
            _unlockTips.SetActive(true);
        }
    }
}
