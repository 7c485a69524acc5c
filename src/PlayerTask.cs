/*
 * Plain data records for the player's tasks. A base class holds the id, chapter, mission and
 * order, and the story, daily-dungeon and event variants each report a type string through
 * GetTaskType. PlayerChapter is a separate record. MissionData asks PlayerTaskManager for display
 * data by mission id on every read.
 */
using UnityEngine;

public class PlayerTaskBase
{
    public string _id;
    public string _chapterID;
    public string _missionID;
    public int _order;
    public PlayerTaskBase() { }

    /// <summary>
    /// The base class returns an empty string, and each subclass here overrides it.
    /// </summary>
    public virtual string GetTaskType()
    {
        return string.Empty;
    }

    public MissionDisplayData MissionData
    {
        get { return PlayerTaskManager.Instance.GetMissionDisplayData(_missionID); }
    }
}

public class PlayerStory : PlayerTaskBase
{
    public enum States
    {
        Unlock,
        Locked,
        IsNew,
        RatingC,
        RatingB,
        RatingA,
        RatingS,
        Unknow
    }

    public int _unlockLevel;
    public string _unlockStoryID;
    public string _rankReward;
    public States _state;
    public PlayerStory() { }

    public override string GetTaskType()
    {
        return "story";
    }

    /// <summary>
    /// Any rating from C to S counts as passed. Unlock, Locked, IsNew and Unknow do not.
    /// </summary>
    public bool IsPassed()
    {
        return _state == States.RatingA ||
                _state == States.RatingB ||
                _state == States.RatingC ||
                _state == States.RatingS;
    }
}

public class PlayerDailyDungeon : PlayerTaskBase
{
    public enum DungeonTypes
    {
        Exp,
        Sc,
        EquipmentMaterial,
        Gem,
        SkillScroll
    }

    public DungeonTypes _type;
    public int _enableLevel;
    public int _disableLevel;
    public float _cooldownTime;
    public float _curCooldownTime;
    public int _cooldownHc;
    public int _dailyLimits;
    public int _currentPlayCount;
    public string _openWeekDays;
    public string _bgPath;
    public string _prefabPath;
    public string _assetName;

    public PlayerDailyDungeon() { }

    public override string GetTaskType()
    {
        // Returns the enum member name, so DungeonTypes.Gem gives "Gem". Unlike the story and
        // event types, this string is capitalised.
        return _type.ToString();
    }
}

public class PlayerEvent : PlayerTaskBase
{
    public string _eventID;
    public string _unlockEventID;
    public int _powerCost;
    public int _vpReward;
    public string _bgPath;
    public string _fgPath;
    public PlayerEvent() { }

    public override string GetTaskType()
    {
        return "event";
    }
}

public class PlayerChapter
{
    public string _id;
    public int _order;
    public string _nameId;
    public string _prefabPath;
    public int _refreshHc;
    public string _assetName;
    public PlayerChapter() { }
}
