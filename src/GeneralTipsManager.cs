/*
 * Shows a shared "UIGeneralTips" UI node for registered game objects when the user presses them.
 * RegTapGameObject gives an object a box collider and an event trigger wired to OnGlobalPress and
 * OnGlobalRelease, and records its item id, slot, owner and delay in itemsMap, keyed by the
 * object. On press the manager stores the selected item id, slot and touch position for the tips
 * node to read through its properties, then opens the node at once or after the object's delay,
 * which Update counts down. Release cancels a pending open and closes the node. Registrations are
 * removed one object at a time or all at once for an owner.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralTipsManager : Singleton<GeneralTipsManager>
{
    public string SelectedItemId
    {
        get { return _selectedItemId; }
    }

    public int SelectedItemSlot
    {
        get { return _selectedItemSlot; }
    }

    public Vector2 SelectPosition
    {
        get { return _selectedPosition; }
    }

    public InventoryStorage CurInventory
    {
        get { return _inventoryStorage; }
    }

    #region private private data

    /// <summary>
    /// Seconds left before a pending tip opens; Update counts it down only while
    /// _selectedItemWaitToTip is true.
    /// </summary>
    private float _selectedItemDelay = 0;
    private bool _selectedItemWaitToTip = false;
    private string _selectedItemId = string.Empty;
    /// <summary>
    /// -1 means no slot. Each handler resets it to -1 before the lookup, so it stays -1 when the
    /// object is not registered.
    /// </summary>
    private int _selectedItemSlot = -1;
    private InventoryStorage _inventoryStorage;

    //all items Registered in the manager is managed.
    private Dictionary<GameObject, TipsItem> itemsMap = new Dictionary<GameObject, TipsItem>();

    private Vector2 _selectedPosition = Vector2.zero;


    /// <summary>
    /// The registration record for one object: its owner, item id, slot and the delay before its
    /// tip opens.
    /// </summary>
    private class TipsItem
    {
        public GameObject rootObject;
        public MonoBehaviour refObject;
        public string itemId;
        public int itemSlotIdx;
        public float delayTime;

        public TipsItem(GameObject rooto, MonoBehaviour refo, string iid, int slotIdx, float delay)
        {
            rootObject = rooto;
            refObject = refo;
            itemId = iid;
            itemSlotIdx = slotIdx;
            delayTime = delay;
        }

        /// <summary>
        /// Clears the references so a removed record no longer holds the object or its owner.
        /// </summary>
        public void Reset()
        {
            itemId = null;
            refObject = null;
            rootObject = null;
        }
    }
    #endregion


    protected override void Awake()
    {
        base.Awake();
        Init();
    }

    #region public methods:
    private void Init()
    {
    }

    /// <summary>
    /// Counts down a pending tip and opens the node once the time drops below float.Epsilon; a
    /// delay of 0.5 seconds at 60 frames per second opens after about 30 frames.
    /// </summary>
    private void Update()
    {
        if(_selectedItemWaitToTip == true)
        {
            _selectedItemDelay -= Time.deltaTime;
            if(_selectedItemDelay < float.Epsilon)
            {
                _selectedItemDelay = 0;
                _selectedItemWaitToTip = false;
                UIManager.Instance.OpenNodeOnTop("UIGeneralTips");
            }
        }
    }

    /// <summary>
    /// Creates the all-items storage on first use; each press, tap and release handler calls this
    /// first.
    /// </summary>
    private void InitInventoryStorage()
    {
        if (_inventoryStorage == null)
        {
            _inventoryStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
        }
    }

    /// <summary>
    /// Creates the storage if none exists yet; otherwise it empties the existing storage and loads
    /// all item types again.
    /// </summary>
    public void RefreshInventory()
    {
        if (_inventoryStorage == null)
        {
            _inventoryStorage = new InventoryStorage(RoleInfo.ItemTypes.All);
        }
        else
        {
            _inventoryStorage.ClearAllItem();
            _inventoryStorage.Load(RoleInfo.ItemTypes.All, true);
        }
    }

    public void OnGlobalTap(GameObject item)
    {
        _selectedItemSlot = -1;
        InitInventoryStorage();
        if (itemsMap.ContainsKey(item))
        {
            print("sender..."+ "itemId, itemid" + itemsMap[item]);
            _selectedItemId = itemsMap[item].itemId;
            _selectedItemSlot = itemsMap[item].itemSlotIdx;
            

            // The node is closed before it opens again, so an open tip is replaced with one for
            // the new selection. This path does not update the touch position.
            UIManager.Instance.CloseTopNode("UIGeneralTips");
            UIManager.Instance.OpenNodeOnTop("UIGeneralTips");
        }
        else
        {
            print("unfund");
        }
    }

    public void OnGlobalPress(GameObject item)
    {
        _selectedItemSlot = -1;
        InitInventoryStorage();
        if (itemsMap.ContainsKey(item))
        {
            _selectedItemId = itemsMap[item].itemId;
            _selectedItemSlot = itemsMap[item].itemSlotIdx;


            // The touch position is taken from UICamera when the press arrives, not when a delayed
            // tip finally opens.
            _selectedPosition = UICamera.lastTouchPosition;
            _selectedItemDelay = itemsMap[item].delayTime;
            // A delay below float.Epsilon opens the tip at once; a longer one is left to Update.
            if(_selectedItemDelay < float.Epsilon)
            {
                UIManager.Instance.OpenNodeOnTop("UIGeneralTips");
                _selectedItemWaitToTip = false;
            }
            else
            {
                _selectedItemWaitToTip = true;
            }
        }
        else
        {
            print("unfund");
        }
    }

    public void OnGlobalRelease(GameObject item)
    {
        _selectedItemSlot = -1;
        InitInventoryStorage();
        // The pending open is cancelled before the lookup, so it is cancelled even when the object
        // is not registered; the node is closed only for registered objects.
        _selectedItemWaitToTip = false;
        if (itemsMap.ContainsKey(item))
        {
            UIManager.Instance.CloseTopNode("UIGeneralTips");
        }
        else
        {
            print("unfund");
        }
    }

    /// <summary>
    /// Cancels any pending tip and closes the node without checking for a registered object.
    /// </summary>
    public void GlobalRelease()
    {
        _selectedItemWaitToTip = false;
        UIManager.Instance.CloseTopNode("UIGeneralTips");
    }

    /// <summary>
    /// If the object has no UIWidget, it returns after adding or enabling the collider but before
    /// hooking events or registering. The delay argument decides whether a press opens the tip at
    /// once or later.
    /// </summary>
    public void RegTapGameObject(GameObject go, string itemId, MonoBehaviour refo, int slotIndex = -1, float delay = 0)
    {
        Collider _collider = go.GetComponent<BoxCollider>();
        if (_collider == null)
            _collider = go.AddComponent<BoxCollider>();
        else
            _collider.enabled = true;

        if (_collider == null)
            return;

        //sprite info:
        UIWidget _sprite = go.GetComponent<UIWidget>();
        if (_sprite == null)
        {
            UnityEngine.Debug.Log("there's no sprite");
            return;
        }
        // The collider follows the widget's size from now on and is sized to it right away.
        _sprite.autoResizeBoxCollider = true;
        _sprite.ResizeCollider();

        UIEventTrigger trigger = go.GetComponent<UIEventTrigger>();
        if (trigger == null)
        {
            trigger = go.AddComponent<UIEventTrigger>();
        }
        // The press delegate is bound by method name and given the object as its first parameter;
        // the release delegate below is set up the same way.
        EventDelegate onPress = new EventDelegate();
        onPress.Set(this, "OnGlobalPress");
        EventDelegate.Parameter param = new EventDelegate.Parameter();
        param.field = "press";
        param.obj = go;
        onPress.parameters.SetValue(param, 0);
        EventDelegate.Add(trigger.onPress, onPress);

        EventDelegate onRelease = new EventDelegate();
        onRelease.Set(this, "OnGlobalRelease");
        EventDelegate.Parameter paramr = new EventDelegate.Parameter();
        paramr.field = "release";
        paramr.obj = go;
        onRelease.parameters.SetValue(paramr, 0);
        EventDelegate.Add(trigger.onRelease, onRelease);

        // Any earlier record for this object is dropped first, so re-registering does not make
        // Dictionary.Add throw on a duplicate key.
        UnRegTapGameObject(go);
        //gather item info:
        TipsItem item = new TipsItem(go, refo, itemId, slotIndex, delay);
        itemsMap.Add(go, item);
    }

    public void UnRegTapGameObject(GameObject go)
    {
        if (itemsMap.ContainsKey(go))
        {
            itemsMap[go].Reset();
            itemsMap.Remove(go);
        }
    }

    public void UnRegTapGameObjects(MonoBehaviour refo)
    {
        // Matching objects are collected first, because removing entries while enumerating
        // itemsMap.Values would throw.
        List<GameObject> tempRemoveObj = new List<GameObject>();
        foreach (TipsItem item in itemsMap.Values)
        {
            if (item.refObject == refo)
                tempRemoveObj.Add(item.rootObject);
        }
        if (tempRemoveObj.Count == 0)
        {
            return;
        }
        foreach (GameObject go in tempRemoveObj)
        {
            itemsMap[go].Reset();
            itemsMap.Remove(go);
        }

        tempRemoveObj.Clear();

    }
    #endregion
}
