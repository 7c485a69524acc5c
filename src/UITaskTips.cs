/*
 * Shows the level's end conditions as task rows during battle. Awake seeds a pool with the
 * template row _quest. InitAllTask fills one row per condition, cloning the template when the pool
 * runs short and hiding surplus rows. CompleteTask later finds a condition's row by its position
 * in the same condition list and marks it done. A time-limit row keeps its label in _timeLabel so
 * that Update can redraw the countdown each frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Battle scene task tips.
/// </summary>
public class UITaskTips : Singleton<UITaskTips>
{
    public UITable _table = null;
    public GameObject _quest = null;
    /// <summary>
    /// Set only while a TimeUp condition is listed; InitAllTask clears it first, so a countdown
    /// left over from an earlier call stops updating.
    /// </summary>
    private UILabel _timeLabel = null;
    private float _endTime = 0;
    private List<GameObject> _questList = new List<GameObject>();


    protected override void Awake()
    {
        base.Awake();
        _questList.Add(_quest);
    }

    void Update()
    {
        if (_timeLabel != null)
        {
            // The remaining time is _endTime minus elapsed time: a limit of 90 with 30 elapsed
            // shows 60, formatted by UIUtils.
            _timeLabel.text = string.Format(Localization.instance.Get("IDS_FINISH_MISSION_TIME_LIMIT"), UIUtils.GetBattleTimerString(_endTime - LevelManager.Instance.SubElapsedTime));
        }


    }

    public void InitAllTask()
    {
        _timeLabel = null;
        List<ConditionData> listConditionData = InteractiveElementsManager.Instance.GetLevelConditions();

        int count = 0;
        foreach (ConditionData conditionData in listConditionData)
        {
            if (count >= _questList.Count)
            {
                _questList.Add(NGUITools.AddChild(_table.gameObject, _quest));
            }

            GameObject q = _questList[count];
            Vector3 v = q.transform.localPosition;
            // Offsets from the row's current local position, so the third row (count 2) moves 100
            // units lower.
            v.y -= count * 50;
            q.transform.localPosition = v;
            q.SetActive(true);
            UILabel label = q.transform.FindChild("tween/label_title").GetComponent<UILabel>();
            string text = string.Empty;
            // Only KillAllEnemies and TimeUp get text; any other condition leaves the title empty.
            switch ((ConditionData.EndLevelConditions)conditionData._intA)
            {
                case ConditionData.EndLevelConditions.KillAllEnemies:
                    text = Localization.instance.Get("IDS_KILL_ALL_ENEMIES");
                    break;
                case ConditionData.EndLevelConditions.TimeUp:
                    _timeLabel = label;
                    _endTime = conditionData._floatA;
                    text = string.Format(Localization.instance.Get("IDS_FINISH_MISSION_TIME_LIMIT"), UIUtils.GetBattleTimerString(conditionData._floatA));
                    break;
                default:
                    break;
            }

            label.text = text;

            UISprite icon = q.transform.FindChild("icon").GetComponent<UISprite>();
            icon.spriteName = "battle_task_icon";

            TweenScale tween = q.transform.FindChild("tween").GetComponent<TweenScale>();
            // The scale-in plays only while the "tween" child is inactive, so rows that are
            // already shown are not animated again.
            if (!tween.gameObject.activeSelf)
            {
                tween.gameObject.SetActive(true);
                tween.PlayForward();
            }

            count++;

        }

        int size = listConditionData.Count;
        // Rows left over from earlier calls beyond the current condition count are hidden.
        if (_questList.Count > size)
        {
            for (int i = size; i < _questList.Count; i++)
            {
                _questList[i].SetActive(false);
            }
        }

        _table.Reposition();

        if (LevelManager.Instance.CurrentGameCategorys == LevelManager.Categorys.PVPAsync)
        {
            _table.gameObject.SetActive(false);
        }

        Invoke("CloseAllTaskTips", 5f);
    }

    public void CompleteTask(ConditionData.EndLevelConditions endLevelConditon)
    {
        List<ConditionData> listConditionData = InteractiveElementsManager.Instance.GetLevelConditions();


        int count = 0;
        int index = -1;
        foreach (ConditionData conditionData in listConditionData)
        {
            ConditionData.EndLevelConditions condition = (ConditionData.EndLevelConditions)conditionData._intA;
            // Only the first matching condition is used, and its position in the list is the row
            // index that InitAllTask assigned.
            if (condition == endLevelConditon)
            {
                index = count;
                break;
            }        
            count++;
        }

        if (index == -1)
        {
            return;
        }

        GameObject q = _questList[count];
        TweenScale tween = q.transform.FindChild("tween").GetComponent<TweenScale>();
        if (!tween.gameObject.activeSelf)
        {
            tween.gameObject.SetActive(true);
            tween.PlayForward();
        }
        UISprite icon = q.transform.FindChild("icon").GetComponent<UISprite>();
        icon.spriteName = "battle_task_fmark";

        // The curve rises from 0 to 1 by 0.4 and falls back to 0, so the icon swells toward 1.1
        // scale and returns to its start.
        tween = TweenScale.Begin(icon.gameObject, 0.5f, new Vector3(1.1f, 1.1f, 1.1f));
        tween.animationCurve = new AnimationCurve(new Keyframe(0.0f, 0f, 0.0f, 1f), new Keyframe(0.4f, 1f, 0.5f, .5f), new Keyframe(1f, 0f, 1f, 0f));

        Invoke("CloseAllTaskTips", 5f);
    }

    private void CloseAllTaskTips()
    {
    }
}
