using UnityEngine;
using System.Collections;

/// <summary>
/// Drops one loot object: the object (a chest or a coin) sits on a copy of the move prefab (a
/// navigation agent) under this node. StartMove flies the node in an arc from where it stands to
/// the offset's ground point, the offset's height being the top of the arc. On landing the chest
/// opens, the loot's lifetime starts and onDropFinish gets the loot object; once the chest has
/// opened the loot can be picked up, unless UnregChestAnimNotification was called. The node goes
/// away with its loot.
/// </summary>
public class LootMove : MonoBehaviour
{
    public delegate void OnDropFinish(Transform lootItem);

    public OnDropFinish onDropFinish;

    private GameObject _movePrefab;
    private GameObject _lootPrefab;
    private GameObject _iconPrefab;
    private string _itemID = string.Empty;
    private int _itemCount;
    private float _lifeTime;

    private GameObject _mover;
    private NavMeshAgent _agent;
    private LootObject _lootObject;

    private bool _moving = false;
    private bool _landed = false;
    private float _time;
    private float _duration;
    private float _height;
    private Vector3 _from;
    private Vector3 _to;

    public void SetData(GameObject movePrefab, GameObject lootPrefab, GameObject iconPrefab, string itemID, int itemCount, float lifeTime)
    {
        _movePrefab = movePrefab;
        _lootPrefab = lootPrefab;
        _iconPrefab = iconPrefab;
        _itemID = itemID;
        _itemCount = itemCount;
        _lifeTime = lifeTime;
    }

    /// <summary>
    /// Makes the mover, the loot object on it and the icon above it; a missing prefab is left out.
    /// </summary>
    public void PrepareMovePrefabs()
    {
        Transform parent = transform;
        if (_movePrefab != null)
        {
            _mover = Utils.InstantiateGameObjectWithParent(_movePrefab, transform).gameObject;
            _agent = _mover.GetComponent<NavMeshAgent>();
            if (_agent != null)
            {
                _agent.enabled = false;
            }
            parent = _mover.transform;
        }
        if (_lootPrefab != null)
        {
            GameObject lootObj = Utils.InstantiateGameObjectWithParent(_lootPrefab, parent).gameObject;
            _lootObject = lootObj.GetComponentInChildren<LootObject>();
            if (_lootObject != null)
            {
                _lootObject.ItemID = _itemID;
                _lootObject.ItemCount = _itemCount;
                _lootObject.onChestOpenEnd = OnChestOpenEnd;
            }
            if (_iconPrefab != null)
            {
                Utils.InstantiateGameObjectWithParent(_iconPrefab, lootObj.transform);
            }
        }
    }

    /// <summary>
    /// The chest opening no longer makes the loot collectable.
    /// </summary>
    public void UnregChestAnimNotification()
    {
        if (_lootObject != null)
        {
            _lootObject.onChestOpenStart = null;
            _lootObject.onChestOpenEnd = null;
        }
    }

    /// <summary>
    /// Lands at the current position plus offset's x and z after duration seconds, rising offset.y
    /// on the way.
    /// </summary>
    public void StartMove(Vector3 offset, float duration)
    {
        _from = transform.position;
        _to = _from + new Vector3(offset.x, 0f, offset.z);
        _height = offset.y;
        _duration = duration;
        _time = 0f;
        _moving = true;
        _landed = false;
    }

    void Update()
    {
        if (_moving)
        {
            _time += Time.deltaTime;
            float t = _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f;
            Vector3 pos = Vector3.Lerp(_from, _to, t);
            pos.y += _height * 4f * t * (1f - t);
            transform.position = pos;
            if (t >= 1f)
            {
                _moving = false;
                Land();
            }
        }
        else if (_landed && _lootObject == null)
        {
            // The loot was picked up or its lifetime ran out.
            Destroy(gameObject);
        }
    }

    private void Land()
    {
        _landed = true;
        if (_agent != null)
        {
            _agent.enabled = true;
        }
        if (_lootObject == null)
        {
            return;
        }
        _lootObject.Init(_lifeTime);
        _lootObject.SendMessage("OnChestOpenStart", SendMessageOptions.DontRequireReceiver);
        StartCoroutine(WaitForChestOpened());
        if (onDropFinish != null)
        {
            onDropFinish(_lootObject.transform);
        }
    }

    /// <summary>
    /// The chest has opened when its animation has played.
    /// </summary>
    private IEnumerator WaitForChestOpened()
    {
        Animation chest = _lootObject._chest;
        if (chest != null && chest.clip != null)
        {
            yield return new WaitForSeconds(chest.clip.length);
        }
        if (_lootObject != null)
        {
            _lootObject.SendMessage("OnChestOpenEnd", SendMessageOptions.DontRequireReceiver);
        }
    }

    private void OnChestOpenEnd()
    {
        if (_lootObject != null)
        {
            _lootObject.EnableCollider();
        }
    }
}
