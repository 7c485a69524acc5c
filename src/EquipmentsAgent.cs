/*
 * Tracks and mounts an actor's equipment. Gear components live as children of the _equipmentsAgent
 * object, get sorted into weapon, armor and skinned-armor lists, and have their models attached to
 * nodes looked up by equipment slot. InitAgent must run first, because it stores the owning
 * ActionController and fills the slot-to-node table that every later mount reads. RefreshAllGear
 * can rebuild the child gear objects from data, then clears the previous state. It then either
 * finds models already present under the nodes or instantiates them from prefabs, depending on the
 * owner's IsPrefabAC flag. Mounted models are recorded per slot so that replacing or clearing gear
 * can remove them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquipmentsAgent : EWObject, EWAgent {
    public GameObject _equipmentsAgent;
    
    private ActionController _owner;
    
    //current Equipments
    private List<EWEquipmentsBase> _curGearList = new List<EWEquipmentsBase>();
    private List<EWWeapon> _curWeaponList = new List<EWWeapon>();
    private List<EWArmor> _curArmorList = new List<EWArmor>();
    private List<EWSkinnedArmor> _curSkinnedArmorList = new List<EWSkinnedArmor>();
    
    //node mapping
    private Transform[] _nodesMapping = new Transform[31];
    
    //equipment model mapping
    private GameObject[] _curSlotGearMapList = new GameObject[31];
    
    //skinned object mapping
    private List<SkinnedObjectData> _skinnedObjDataList = new List<SkinnedObjectData>();
    //===========================================================================
    public List<EWEquipmentsBase> CurGearList {
        get {
            return _curGearList;
        }
    }
    public List<EWWeapon> CurWeaponList {
        get {
            return _curWeaponList;
        }
    }
    public List<EWArmor> CurArmorList {
        get {
            return _curArmorList;
        }
    }
    public List<EWSkinnedArmor> CurSkinnedArmorList {
        get {
            return _curSkinnedArmorList;
        }
    }
    
    /// <summary>
    /// Returns the node cached for the slot by GetAllNode or RefreshDamagePorts, using the enum
    /// value as the array index; entries stay null until InitAgent has run.
    /// </summary>
    public Transform GetSlotNode(EnumEquipSlot slot)
    {
        return _nodesMapping[(int)slot];
    }   
    
    //=======================================================================
    // implementation of EWAgent
    public void ResetAgent() {
    }
    
    /// <summary>
    /// Must be called before RefreshAllGear or GetSlotNode, since both read _owner and the node
    /// table filled here.
    /// </summary>
    public void InitAgent(EWObject owner) {
        _owner = owner as ActionController;
        GetAllNode();
    }
    
    protected override void Awake() {
        base.Awake();
    }
    
    private void GetAllNode() {
        // Walks every index from 0 to 30 of the table, casts it to EnumEquipSlot and searches the
        // owner's hierarchy for the node name that slot maps to.
        for(int i=0; i<_nodesMapping.Length; ++i) {
            _nodesMapping[i] = Utils.FindTransformByNodeName(_owner.ThisTransform, EWEquipmentsBase.GetNodeByEquipSlot((EnumEquipSlot)i));
        }
    }
    
    /// <summary>
    /// Re-resolves only the two damage_main entries against the owner's current hierarchy and
    /// leaves the other 29 entries as GetAllNode set them.
    /// </summary>
    public void RefreshDamagePorts() {
        _nodesMapping[(int)EnumEquipSlot.damage_main_A] = Utils.FindTransformByNodeName(_owner.ThisTransform, EWEquipmentsBase.GetNodeByEquipSlot(EnumEquipSlot.damage_main_A));
        _nodesMapping[(int)EnumEquipSlot.damage_main_B] = Utils.FindTransformByNodeName(_owner.ThisTransform, EWEquipmentsBase.GetNodeByEquipSlot(EnumEquipSlot.damage_main_B));
    }
    
    public void RefreshAllGear() 
    {
        // Config runs first because RefreshGear reads the children that RefreshGearConfig creates
        // or removes.
        RefreshGearConfig();
        RefreshGear();
    }
    
    private void ClearOldGearConfig()
    {
        // The count is read once. Each pass takes child 0 and detaches it, which drops it from the
        // child list at once, so the next child becomes index 0. Destroy alone is deferred to the
        // end of the frame and would leave the child counted.
        int childCnt = _equipmentsAgent.transform.childCount;
        for(int i = 0; i < childCnt; ++i) {
            Transform tGear = _equipmentsAgent.transform.GetChild(0);
            GameObject oGear = tGear.gameObject;
            oGear.transform.parent = null;
            GameObject.Destroy(oGear);
        }
    }
    
    private void RefreshGearConfig() {
        if(_owner.ACSpawnConfig._needClearWhenRefreshGear) {
            ClearOldGearConfig();
        }
        
        // Only prefab-based owners with the config flag get gear built from data. Each id in
        // gearIdList is resolved to a display entry, and a prefab path is chosen for the owner's
        // class.
        if(_owner.ACSpawnConfig._needCreateGearConfig && _owner.IsPrefabAC) {
            ItemDisplayDataList itemDisplayDataList = EWDataManager.Instance.GetDataFromCache<ItemDisplayDataList>(
                                                      "JsonData/GearData;JsonData/MaterialData;JsonData/CrystalData");
            
            for(int i = 0; i < _owner.ACDataConfig.gearIdList.Length; ++i) {
                string gearId = _owner.ACDataConfig.gearIdList[i];
                ItemDisplayData ddata = itemDisplayDataList.GetItemDisplayData(gearId);
                if(ddata == null) {
                    Debug.LogError(gearId + " not found in item display data");
                    continue;
                }
                string prefabPath = ddata.GetPrefabPathAI(_owner.ACDataConfig._basicConfig._class);
                // An empty path or "-1" means this gear has no model for the class, so it is
                // skipped silently, unlike an unknown id, which is logged.
                if(string.IsNullOrEmpty(prefabPath) || prefabPath == "-1") {
                    continue;
                }
                
                GameObject gResPrefab = EWDataManager.Instance.LoadData(prefabPath) as GameObject;
                GameObject newInst = GameObject.Instantiate(gResPrefab) as GameObject;
                // Named after its prefab plus "_config" and parented under _equipmentsAgent, so
                // RefreshGear picks it up as a gear child.
                newInst.name = gResPrefab.name + "_config";
                newInst.transform.parent = _equipmentsAgent.transform;
            }
        }
    }
    
    private void RefreshGear() {
        // ClearOldGear empties all four lists first, so each refresh rebuilds them from the
        // current children only.
        ClearOldGear();
        for (int i = 0; i < _equipmentsAgent.transform.childCount; ++i) {
            Transform tEquip = _equipmentsAgent.transform.GetChild(i);
            EWEquipmentsBase equipment = tEquip.GetComponent<EWEquipmentsBase>();
            _curGearList.Add(equipment);
            // Every child is added to _curGearList, but the else-if chain puts each one into at
            // most one typed list, with the EWSkinnedArmor test checked first.
            if(equipment is EWSkinnedArmor) {
                _curSkinnedArmorList.Add(equipment as EWSkinnedArmor);
            } else if(equipment is EWWeapon) {
                _curWeaponList.Add(equipment as EWWeapon);
            } else if (equipment is EWArmor) {
                _curArmorList.Add(equipment as EWArmor);
            }
        }
        
        // Non-prefab owners already carry their models in the hierarchy, so those models are only
        // located. Prefab owners get their skinned parts combined first, then their rigid models
        // instantiated.
        if(!_owner.IsPrefabAC) {
            FindGear();
        } else {
            AssembleSkinnedGear();
            AssembleGear();
        }
        
        // default weapon in town
        if(_owner != null && _owner.agtAI != null && _owner.agtAI._isInTown) {
            // The default weapon is switched to the back slot only when the owner's AI is in town
            // and its object name contains "warrior".
            if(_owner.ThisObject.name.Contains("warrior"))
                _owner.SwitchWeaponTo(EnumEquipSlot.back, _owner.agtAI._defaultWeaponType, 1f);
        }
    }
    
    private void FindGear() {
        // For each gear: bind the owner, reset the recorded model objects, then match models
        // already under its slot nodes.
        for (int i = 0; i < _curGearList.Count; ++i) {
            EWEquipmentsBase equipment = _curGearList[i];
            equipment.SetOwner(_owner);
            equipment._gearObjList.Clear();
            FindGear(equipment);
            
        }
    }
    
    private void AssembleGear() {
        for (int i = 0; i < _curGearList.Count; ++i) {
            EWEquipmentsBase equipment = _curGearList[i];
            equipment.SetOwner(_owner);
            equipment._gearObjList.Clear();
            Assemble(equipment);
        }
    }
    
    private void AssembleSkinnedGear() {
        _skinnedObjDataList.Clear();
        
        // Collects SkinnedObjectData from every skinned armor and skips paths that fail to load.
        // It also picks one body: the armor with the highest _skinnedBodyLevel, where a tie keeps
        // the earlier armor because the test is strict. For example, levels 1, 3, 3 select the
        // second armor. The body data is appended last, and the avatar combines the list only when
        // it is non-empty.
        EWSkinnedArmor skinnedBody = null;
        for (int i = 0; i < _curSkinnedArmorList.Count; ++i) {
            EWSkinnedArmor curSkinnedArmor = _curSkinnedArmorList[i];
            for(int j = 0; j < curSkinnedArmor._skinnedObjDataList.Length; ++j) {
                string skinnedObjDataPath = curSkinnedArmor._skinnedObjDataList[j];
                SkinnedObjectData curSkinnedData = EWDataManager.Instance.LoadData(skinnedObjDataPath) as SkinnedObjectData;
                if(curSkinnedData != null) {
                    _skinnedObjDataList.Add(curSkinnedData);
                }
            }
                
            if(skinnedBody == null || curSkinnedArmor._skinnedBodyLevel > skinnedBody._skinnedBodyLevel) {
                skinnedBody = curSkinnedArmor;
            }
        }
            
        if(skinnedBody != null) {
            SkinnedObjectData curSkinnedBody = EWDataManager.Instance.LoadData(skinnedBody._skinnedBodyObjData) as SkinnedObjectData;
            if(curSkinnedBody != null) {
                _skinnedObjDataList.Add(curSkinnedBody);
            }
        }
        
        if(_skinnedObjDataList.Count > 0) {
            _owner.agtAvatar.CombineSkinnedObject(_skinnedObjDataList);
        }
    }
    
    private void ClearOldGear() {
        // Covers all 31 slot entries. Mapped models are destroyed only for prefab owners, whose
        // models Assemble instantiated; for other owners the objects belong to the existing
        // hierarchy, so only the reference is dropped.
        for(int i = 0; i < 31; ++i) {
            if(_curSlotGearMapList[i] != null) {
                if(_owner.IsPrefabAC) {
                    // Deactivating and detaching take the model out of view and out of the
                    // hierarchy right away, since Destroy completes later.
                    _curSlotGearMapList[i].SetActive(false);
                    _curSlotGearMapList[i].transform.parent = null;
                    GameObject.Destroy(_curSlotGearMapList[i]);
                }
                _curSlotGearMapList[i] = null;
            }
        }
        
        _curArmorList.Clear();
        _curWeaponList.Clear();
        _curGearList.Clear();
        _curSkinnedArmorList.Clear();
        
        // Also has the avatar drop its previous render unit group.
        _owner.agtAvatar.ClearOldRenderUnitGroup();   
    }
    
    /// <summary>
    /// Replaces the slot's occupant, destroying the previous object before the new one is stored.
    /// For damage_main_A, the stored object becomes the child of gearObj named after that slot's
    /// node, when such a child exists, instead of the gear root.
    /// </summary>
    public void AddSlotGearMap(EnumEquipSlot slot, GameObject gearObj) {
        if(_curSlotGearMapList[(int)slot] != null) {
            GameObject.Destroy(_curSlotGearMapList[(int)slot]);
            _curSlotGearMapList[(int)slot] = null;
        }
        
        _curSlotGearMapList[(int)slot] = gearObj;
        
        if(slot == EnumEquipSlot.damage_main_A) {
            Transform tChildGear = Utils.FindTransformByNodeName(gearObj.transform, EWEquipmentsBase.GetNodeByEquipSlot(slot));
            if(tChildGear != null) {
                _curSlotGearMapList[(int)slot] = tChildGear.gameObject;
            }
        }
    }
    
    //for gear has set up
    private void FindGear(EWEquipmentsBase equipment) {
        // Each slot uses its cached node, except that logic equipment with a non-empty _specNode
        // uses the node of that name on the owner instead.
        for (int j = 0; j < equipment._equipmentSlots.Length; ++j) {
            EWEquipmentsBase.EquipmentSlot equipmentSlot = equipment._equipmentSlots[j];
            if (!string.IsNullOrEmpty(equipmentSlot._modelPath)) {
                GameObject gModel = EWDataManager.Instance.LoadData(equipmentSlot._modelPath) as GameObject;
                GameObject targetSlot = null;
                
                Transform slotPivot = GetSlotNode(equipmentSlot._equipSlot);
                if(equipment._specNode != string.Empty && equipment._isLogicEquipment) {
                    slotPivot = Utils.GetNode(equipment._specNode, _owner.ThisObject).transform;
                }
                //find it
                for(int k=0; k<slotPivot.childCount; ++k) {
                    Transform tChild = slotPivot.GetChild(k);
                    // Matches on the loaded model's name as a prefix, so a child whose name adds a
                    // suffix still matches; the first match wins.
                    if(tChild.gameObject.name.StartsWith(gModel.name)) {
                        targetSlot = tChild.gameObject;
                        break;
                    }
                }
                
                // A slot with no matching child is skipped without error.
                if (targetSlot != null) {
                    //set messageReceiver's parent
                    MessageReciever[] msgRecivers = targetSlot.GetComponentsInChildren<MessageReciever>();
                    // Every MessageReciever under the model is pointed at this equipment before
                    // OnAssembled runs.
                    foreach(MessageReciever msgReciver in msgRecivers) {
                        msgReciver._parent = equipment;
                    }
                    equipment.OnAssembled(equipmentSlot._equipSlot, targetSlot, equipmentSlot._equipmentType);
                    //add it to weaponSlotMap
                    if (!equipment._isLogicEquipment) {
                        // Logic equipment is kept out of the slot map, so ClearOldGear and
                        // AddSlotGearMap never destroy it through that map.
                        AddSlotGearMap(equipmentSlot._equipSlot, targetSlot);
                    }
                }
            }
        }       
    }
    
    private void Assemble(EWEquipmentsBase equipment) {
        if (equipment == null)
            return;
        
        //attach model at slot
        for (int j = 0; j < equipment._equipmentSlots.Length; ++j) {
            EWEquipmentsBase.EquipmentSlot curSlot = equipment._equipmentSlots[j];
            if(!string.IsNullOrEmpty(curSlot._modelPath)) {
                GameObject gModel = EWDataManager.Instance.LoadData(curSlot._modelPath) as GameObject;
                GameObject targetSlot = null;
          
                // A model path that fails to load leaves the slot empty.
                if (gModel != null) {
                    Transform slotPivot = GetSlotNode(curSlot._equipSlot);
                    if(equipment._specNode != string.Empty && equipment._isLogicEquipment) {
                        slotPivot = Utils.GetNode(equipment._specNode, _owner.ThisObject).transform;
                    }
                    targetSlot = Utils.InstantiateGameObjectWithParent(gModel, slotPivot).gameObject;
                    
                    // Renamed to exactly the prefab's name, which keeps FindGear's prefix match on
                    // that name working.
                    targetSlot.name = gModel.name;
                    
                    foreach(Renderer render in targetSlot.GetComponentsInChildren<Renderer>()) {
                        // Each renderer takes the owner's layer, so the model follows the same
                        // layer-based rules as the owner.
                        render.gameObject.layer = _owner.ThisObject.layer;
                    }
                    
                    //set messageReceiver's parent
                    MessageReciever[] msgRecivers = targetSlot.GetComponentsInChildren<MessageReciever>();
                    foreach(MessageReciever msgReciver in msgRecivers) {
                        msgReciver._parent = equipment;
                    }
                    equipment.OnAssembled(curSlot._equipSlot, targetSlot, curSlot._equipmentType);
                    //add it to weaponSlotMap
                    if (!equipment._isLogicEquipment) {
                        AddSlotGearMap(curSlot._equipSlot, targetSlot);
                    }
                }
           }
        }
    }
}
