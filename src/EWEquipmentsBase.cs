/*
 * Serializable equipment data and a Unity component that collects the game objects assembled onto
 * a piece of equipment. In Awake a wing flag forces the equip type to WING, each OnAssembled call
 * appends the assembled object to _gearObjList, and a static table turns an equip slot into an
 * attachment node name by the slot's integer value.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class MODEL_LIST
{
    public string _nodeName;
    public GameObject _model;
}

[System.Serializable]
public class EquipAttributes
{
    public EW_HIT_PARAMS HitParames;
    public float HitValues;
    public double GSValues;
    public bool IsNature = true;
}

[AddComponentMenu("EW3/Logic/EWObject/WeaponAndArmor/EWEquipmentsBase")]
public class EWEquipmentsBase : EWObject
{
    public EquipAttList _attributes;
    public bool _isLogicEquipment = false;
    public bool _isWing = false;
    public EW_EQUIP_TYPE _equipType = EW_EQUIP_TYPE.NONE;

    public string _texturePath;
    public System.String _specNode = System.String.Empty;
    public List<GameObject> _gearObjList = new List<GameObject>();
    /// <summary>
    /// 镶嵌结构，左侧为节点名，右侧为装备类型。
    /// </summary>	
    public EquipmentSlot[] _equipmentSlots;
    [HideInInspector]
    public int _evolutionLevel = 0;
    public EquipmentSlot[] _upgradeSlots;

    /// <summary>
    /// Position is meaningful: entry 0 is the head node and entry 30 the last, and
    /// GetNodeByEquipSlot indexes this array directly.
    /// </summary>
    private static string[] nodeNames = new string[]{ 
        "node_head",
		"node_left_shoulder",
		"node_right_shoulder",
		"node_left_arm",
		"node_right_arm",
		"node_left_hand",
		"node_right_hand",
		"node_left_thigh",
		"node_right_thigh",
		"node_left_calf",
		"node_right_calf",
		"node_left_foot",
		"node_right_foot",
		"node_chest",
		"node_belt",
		"node_back",
		"node_left_back",
		"node_right_back",
		"node_left_lower_back",
		"node_right_lower_back",
		"node_left_eye",
		"node_right_eye",
		"node_foot",
		"A",
		"B",
		"node_left_hand2",
		"node_right_hand2",
		"node_tail_root",
		"node_tail_half",
		"node_tail_end",
        "node_weapon_ball",
    };

    protected override void Awake()
    {
        base.Awake();

        // Runs after base.Awake, so a set wing flag overrides any _equipType chosen in the
        // inspector.
        if (_isWing)
            _equipType = EW_EQUIP_TYPE.WING;
    }

    public void Init(EquipAttributes[] _attributes)
    {
    }

    public virtual void SetOwner(EWObject owner)
    {

    }

    public virtual void OnAssembled(EnumEquipSlot slot, GameObject go, EW_EQUIPMENTS_TYPE equipmentType)
    {
        // Every call appends, so assembling the same object twice lists it twice; nothing here
        // removes entries.
        _gearObjList.Add(go);
    }

    public static string GetNodeByEquipSlot(EnumEquipSlot slot)
    {
        // The slot's integer value is the index, so EnumEquipSlot must follow the order of
        // nodeNames; a value below 0 or above 30 throws IndexOutOfRangeException.
        return nodeNames [(int)slot];
    }

    /// <summary>
    /// Kind of weapon: the main one is the one a preview shows in the hand.
    /// </summary>
    public enum EW_W_TYPE
    {
        W_MAINTYPE,
    }

    [System.Serializable]
    public class EquipmentSlot
    {
        public EnumEquipSlot _equipSlot;
        public EW_EQUIPMENTS_TYPE _equipmentType;
        [ObjectToPathAttribute(typeof(GameObject), false)]
        public string _modelPath;
    }
}
