/*
 * Defines the data for level interactive elements and the trigger component that places them in a
 * scene. A TriggerData groups ConditionData entries with ActionData entries, each a type enum plus
 * general value fields. InteractiveElementData holds an element's stats and triggers and becomes
 * nested Hashtables through SerializableHashtable's reflection. InteractiveElementTrigger writes
 * its name, placement, box collider, config and air-wall spawn points to one Hashtable with Export
 * and rebuilds them with Import, using shared key strings. At run time it forwards collider enter
 * and exit events to the other components on its GameObject.
 */
using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// One step run by a trigger: _actionType names the step, and the value fields and switch list hold
/// its arguments. Only _tips shows in the default Inspector.
/// </summary>
[System.Serializable]
public class ActionData
{
    /// <summary>
    /// Like the other enums here, this is saved by member name and read back with Enum.Parse, so
    /// renaming a member breaks saved tables. Unity's own serialization keeps the integer value, so
    /// inserting a member mid-list shifts stored choices.
    /// </summary>
    public enum ActionTypes
    {
        ChangeFlag,
        ChangeFlagSet,
        WaitTime,
        ChangeMyTriggerState,
        SetMyHp,
        SetWhoToDeadInArea,
        SetWhoseAttributesInArea,
        MoveWhoAtArea1ToArea2,
        PlaySound,
        RunAiScript,
        PauseGame,
        ResumeGame,
        ShowTips,
        Victory,
        Defeated,
        PreserveTrigger,
        ShakeCamera,
        AreaLightInfo,
        PlayMusic,
    }

    public enum AiFunctionList
    {
        StartAutoAttack,
        StopAutoAttack,
    }

    [ActionTips("")]
    public string _tips;

    [HideInInspector]
    public ActionData.ActionTypes _actionType;
    [HideInInspector]
    public string _strA;
    [HideInInspector]
    public int _intA;
    [HideInInspector]
    public bool _isPreserve;
    [HideInInspector]
    public float _floatA;
    [HideInInspector]
    public Color _colorA;
    [HideInInspector]
    public InteractiveElementStates _targetState = InteractiveElementStates.Ready;
    [HideInInspector]
    public SwitchData[] _switchDataList = new SwitchData[0];
}

public class ActionTipsAttribute : PropertyAttribute
{
    public string _name;
    public ActionTipsAttribute(string n)
    {
        _name = n;
    }
}



/// <summary>
/// One test checked by a trigger: _conditionType picks the test, and the int, float, string-array
/// and compare fields hold its operands.
/// </summary>
[System.Serializable]
public class ConditionData
{
    public enum ConditionTypes
    {
        Always,
        Never,
        CheckHP,
        ElapsedTime,
        TriggerMySelf,
        WhoChangeToState,
        SomeFlagsStateCheck,
        OneFlagStateCheck,
        WhoWithAreaCheck,
        EnemyTriggerEvent,
        EndLevelCondition
    }

    public enum AreaConditions
    {
        EnterArea,
        ExitArea,
        InArea
    }

    public enum CompareTypes
    {
        AtLeast,
        AtMost,
        Exactly
    }

    public enum EnemyTriggerEvents
    {
        OnExecute,
        OnComplete,
        InProgress,
    }

    public enum EndLevelConditions
    {
        PlayerDead,
        TimeUp,
        KillAllEnemies,
    }

    [ConditionTips("")]
    public string _tips;

    [HideInInspector]
    public ConditionData.ConditionTypes _conditionType;
    [HideInInspector]
    public int _intA;
    [HideInInspector]
    public int _intB;
    [HideInInspector]
    public float _floatA;
    [HideInInspector]
    public string[] _idOfWho;
    [HideInInspector]
    public string[] _stateOfWho;
    [HideInInspector]
    public ConditionData.CompareTypes _compare;
    [HideInInspector]
    public SwitchData[] _switchDataList = new SwitchData[0];

    /// <summary>
    /// This is a property, not a field, so neither Unity nor SerializableHashtable saves it; it is
    /// runtime state that starts at 0 after every load.
    /// </summary>
    public float PreTime { get; set; }

    /// <summary>
    /// Turns a comparison into words for tip text, such as AtMost into "at most"; a value outside
    /// the enum gives an empty string.
    /// </summary>
    public static string ToTips(ConditionData.CompareTypes ct)
    {
        string str = string.Empty;
        switch(ct)
        {
            case ConditionData.CompareTypes.AtLeast:
                str = "at least";
                break;
            case ConditionData.CompareTypes.AtMost:
                str = "at most";
                break;
            case ConditionData.CompareTypes.Exactly:
                str = "exactly";
                break;
        }
        return str;
    }

    public static string ToTips(ConditionData.AreaConditions ac)
    {
        string str = string.Empty;
        switch (ac)
        {
            case ConditionData.AreaConditions.EnterArea:
                str = "enter area";
                break;
            case ConditionData.AreaConditions.ExitArea:
                str = "exit area";
                break;
            case ConditionData.AreaConditions.InArea:
                str = "in area";
                break;
        }
        return str;
    }
}

public class ConditionTipsAttribute : PropertyAttribute
{
    public string _name;
    public ConditionTipsAttribute(string n)
    {
        _name = n;
    }
}

[System.Serializable]
public class TriggerData
{
    public string _name = string.Empty;
    public bool _isEnable = true;
    /// <summary>
    /// These are properties, so like PreTime they are runtime-only and never exported.
    /// </summary>
    public bool IsPersist { get; set; }
    public bool IsPersistActive { get; set; }

    public ConditionData[] _conditionList = new ConditionData[0];
    public ActionData[] _actionList = new ActionData[0];
}

/// <summary>
/// The saved configuration of one element, whose public field names are the Hashtable keys.
/// Renaming a field leaves its old value unread. Fields absent from a table keep the defaults set
/// here, such as _faction and _acitveCount.
/// </summary>
[System.Serializable]
public class InteractiveElementData : SerializableHashtable
{
    public String _ID;
    public EW_AC_FACTIOH_TYPE _faction = EW_AC_FACTIOH_TYPE.NEUTRAL_2;

    public InteractiveElementTypes _type;

    [ObjectToPathAttribute(typeof(GameObject), false)]
    public string _modelPrefabPath;
    [ObjectToPathAttribute(typeof(GameObject), false)]
    public string _logicPrefabPath;
    public int _HP;
    public float _physicalDamage;
    public float _fireDamage;
    public float _poisonDamage;
    public float _thunderDamage;
    public float _iceDamage;
    public float _critRate;
    public float _critDamage;

    public int _acitveCount = 1;

    public TriggerData[] _triggerList = new TriggerData[0];

    public static Hashtable SaveToHashtable(System.Object obj)
    {
        return SaveToHashtable(obj, typeof(InteractiveElementData));
    }

    public static InteractiveElementData LoadFromHashtable(Hashtable table)
    {
        return LoadFromHashtable(table, typeof(InteractiveElementData)) as InteractiveElementData;
    }
}

/// <summary>
/// The Transform itself is not stored: Export writes its position, rotation and scale, and Import
/// creates a new spawn object to hold them.
/// </summary>
[System.Serializable]
public class AirWallConfig
{
    [ObjectToPathAttribute(typeof(GameObject), false)]
    public string _prefabPath;
    public Transform _spawnPos;
}

public class InteractiveElementTrigger : MonoBehaviour
{
    /// <summary>
    /// Key names shared by Export and Import; changing one makes existing exported tables lose that
    /// entry.
    /// </summary>
    public static string TPosKey = "TPos";
    public static string TRotKey = "TRot";

    public static string TBoxColliderCenterKey = "TBCCenter";
    public static string TBoxColliderSizeKey = "TBCSize";

    public static string IEDataKey = "IEData";

    public static string IESpawnDataKey = "IESpawnData";
    public static string IESpawnDataPosKey = "IESpawnDataPos";
    public static string IESpawnDataRotKey = "IESpawnDataRot";
    public static string IESpawnDataSclKey = "IESpawnDataScl";
    public static string IESpawnDataPrefabKey = "IESpawnDataPrefab";

	/// <summary>
	/// Builds a child of parent on the Trigger layer at zero local offset, with no rotation and
	/// unit scale. It adds a trigger BoxCollider, which Import later writes to without checking.
	/// </summary>
	public static InteractiveElementTrigger Create(GameObject parent)
	{
		GameObject trigger = new GameObject("InteractiveElementTrigger");
		trigger.layer = LayerMask.NameToLayer("Trigger");
		trigger.transform.parent = parent.transform;
		trigger.transform.localPosition = Vector3.zero;
		trigger.transform.localRotation = Quaternion.identity;
		trigger.transform.localScale = Vector3.one;
		BoxCollider bc = trigger.AddComponent<BoxCollider>();
		bc.isTrigger = true;
		
		return trigger.AddComponent<InteractiveElementTrigger>();
	}

    public bool _forAiDebug = false;

    public InteractiveElementData _configData;

    public GameObject _spawnRoot;
    public AirWallConfig[] _airWallConfigList;

	// Use this for initialization
	void Start () 
    {
        // Adds the controller by type name. SendMessage below reaches every component on this
        // GameObject, so the controller gets the area messages if it defines them.
        gameObject.AddComponent("InteractiveElementController");
	}

    public Hashtable Export()
	{
		Hashtable table = new Hashtable();
		table["name"] = gameObject.name;
		table[TPosKey] = EWCamera.Vector3ToArrayList(gameObject.transform.position);
		// Only the Y angle is kept, so a rotation of (10, 90, 0) exports as 90 and imports as (0,
		// 90, 0).
		table[TRotKey] = gameObject.transform.rotation.eulerAngles.y;
		
		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		// Without a BoxCollider both collider keys are omitted, and Import then removes the
		// target's collider.
		if (bc != null)
		{
			table[TBoxColliderCenterKey] = EWCamera.Vector3ToArrayList(bc.center);
			table[TBoxColliderSizeKey] = EWCamera.Vector3ToArrayList(bc.size);
		}
		
        table[IEDataKey] = InteractiveElementData.SaveToHashtable(_configData);

        ArrayList spawnDataList = new ArrayList();
        if(_airWallConfigList != null)
        {
            foreach(AirWallConfig aw in _airWallConfigList)
            {
                // Null entries are skipped, so later air walls come back at lower indices after
                // import.
                if (aw == null)
                {
                    continue;
                }
                Hashtable map = new Hashtable();
                // Position and rotation are world space, but scale is local.
                map[IESpawnDataPosKey] = EWCamera.Vector3ToArrayList(aw._spawnPos.position);
                map[IESpawnDataRotKey] = EWCamera.Vector3ToArrayList(aw._spawnPos.rotation.eulerAngles);
                map[IESpawnDataSclKey] = EWCamera.Vector3ToArrayList(aw._spawnPos.localScale);
                map[IESpawnDataPrefabKey] = aw._prefabPath;

                spawnDataList.Add(map);
            }
        }
        table[IESpawnDataKey] = spawnDataList;

		return table;
    }
    
    public void Import(Hashtable table)
    {
        gameObject.name = table["name"].ToString();
		gameObject.transform.position = EWCamera.ArrayListToVector3(table[TPosKey] as ArrayList);
		// TRot must unbox as a double, as decoded JSON numbers do. The float Export puts here does
		// not, so a table must go through text before it reaches this point.
		gameObject.transform.eulerAngles = new Vector3(0, (float)((double)table[TRotKey]), 0);
		
		BoxCollider bc = gameObject.GetComponent<BoxCollider>();
		// When collider data is present, a BoxCollider must already exist, and the size key must
		// accompany the center.
		if (table.Contains(TBoxColliderCenterKey))
		{
			bc.center = EWCamera.ArrayListToVector3(table[TBoxColliderCenterKey] as ArrayList);
			bc.size = EWCamera.ArrayListToVector3(table[TBoxColliderSizeKey] as ArrayList);
		}
		else if (bc != null)
		{
			// Destroy takes effect at the end of the frame, not immediately.
			BoxCollider.Destroy(bc);
		}
		
        _configData = InteractiveElementData.LoadFromHashtable(table[IEDataKey] as Hashtable);

        // The root is made once and reused, so importing again adds spawn children beside the
        // earlier ones.
        if (_spawnRoot == null)
        {
            _spawnRoot = new GameObject("spawn_root");
            _spawnRoot.transform.parent = transform;
            _spawnRoot.transform.localPosition = Vector3.zero;
            _spawnRoot.transform.localRotation = Quaternion.identity;
        }

        if (table.ContainsKey(IESpawnDataKey))
        {
            ArrayList spawnDataList = table[IESpawnDataKey] as ArrayList;
            // Slots whose entry is not a map or lacks position, rotation or prefab path stay null.
            _airWallConfigList = new AirWallConfig[spawnDataList.Count];
            for (int i = 0; i < spawnDataList.Count; ++i)
            {
                Hashtable map = spawnDataList[i] as Hashtable;
                if (map != null && map.ContainsKey(IESpawnDataPosKey) && map.ContainsKey(IESpawnDataRotKey) && map.ContainsKey(IESpawnDataPrefabKey))
                {
                    _airWallConfigList[i] = new AirWallConfig();
                    _airWallConfigList[i]._prefabPath = map[IESpawnDataPrefabKey].ToString();
                    GameObject spawn = new GameObject("spawn");
                    spawn.transform.parent = _spawnRoot.transform;
                    // Set after parenting and in world space, so the stored position holds
                    // wherever the root sits.
                    spawn.transform.position = EWCamera.ArrayListToVector3(map[IESpawnDataPosKey] as ArrayList);
                    spawn.transform.rotation = Quaternion.Euler(EWCamera.ArrayListToVector3(map[IESpawnDataRotKey] as ArrayList));
                    if (map.ContainsKey(IESpawnDataSclKey))
                    {
                        spawn.transform.localScale = EWCamera.ArrayListToVector3(map[IESpawnDataSclKey] as ArrayList);
                    }
                    _airWallConfigList[i]._spawnPos = spawn.transform;
                }
            }
        }
    }
	
	/// <summary>
	/// The entering collider is passed on as OnEnterTriggerArea; with DontRequireReceiver nothing
	/// is reported when no component handles it.
	/// </summary>
	void OnTriggerEnter(Collider other)
	{
        SendMessage("OnEnterTriggerArea", other, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnTriggerExit(Collider other)
	{
        SendMessage("OnExitTriggerArea", other, SendMessageOptions.DontRequireReceiver);
	}

	private GameObject _gizmosObj = null;
	private void OnDrawGizmos()
	{
	}
}
