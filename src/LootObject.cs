/*
 * Drives a dropped item in the world. Awake disables its BoxCollider until EnableCollider is
 * called, and Init starts a timer that destroys the object after the given lifetime. When the
 * local player's ActionController enters the trigger, a pickup sound plays, non-money items are
 * handed to LootManager, and the timer is stopped before the object is destroyed. A static map of
 * instance ids, shared by all loot objects, records each pickup and logs an error if the same
 * object is picked up twice.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds information about a dropped item
/// </summary>
public class LootObject : MonoBehaviour
{
    public delegate void OnLootChestAnimNotification();

    private BoxCollider _collider;
    public Animation _chest;

    public OnLootChestAnimNotification onChestOpenStart;
    public OnLootChestAnimNotification onChestOpenEnd;

    public string ItemID
    {
        get;
        set;
    }

    public int ItemCount
    {
        get;
        set;
    }

    /// <summary>
    /// Keyed by GetInstanceID of picked-up objects; entries are only added in OnTriggerEnter.
    /// </summary>
    static Dictionary<int, GameObject> dict = new Dictionary<int, GameObject>();

    void OnDestroy()
    {
        SelfDestroy();
    }

    void Awake()
    {
        _collider = GetComponent<BoxCollider>();
        _collider.enabled = false;
    }

    public void Init(float lifeTime)
    {
        StartCoroutine(WaitForSelfDestroy(lifeTime));
    }

    public void EnableCollider()
    {
        _collider.enabled = true;
    }

    void Start()
    {
    }

	void OnTriggerEnter(Collider other)
	{	
        ActionController ac = other.gameObject.GetComponent<ActionController>();
		if (ac != null && ac.IsLocalPlayer)
		{
            int id = gameObject.GetInstanceID();
            if(dict.ContainsKey(id))
            {
                Debug.LogError("duplicate " + id);
            }
            else
            {
                dict[id] = gameObject;
            }

            // Money pickups only play a sound; only other items reach LootManager, together with
            // their count.
            if (ItemID == "money")
            {
                SoundManager.Instance.PlaySoundEffect("sfx_loot_money_pick");
            }
            else
            {
                SoundManager.Instance.PlaySoundEffect("sfx_loot_item_pick");
                LootManager.Instance.AddLootItem(ItemID, ItemCount);
            }            

            // Stopping coroutines cancels the lifetime timer so it cannot fire after the pickup.
            StopAllCoroutines();
            SelfDestroy();
        }
    }

    void AddLootToInventory()
    {
        if (ItemID == "money")
        {
            float scAdd = ObjectManager.Instance.GetMyActionController().ACAttrConfig._sc_add;
            //根据角色属性算金币
            int scFinal = (int)(ItemCount * (1 + scAdd));
            if (ObjectManager.Instance != null)
            {
                ObjectManager.Instance.GetMyActionController().ACShowPickUpMoney(scFinal.ToString(), true);
            }
            SoundManager.Instance.PlaySoundEffect("money_loot");
        }
        else
        {
            SoundManager.Instance.PlaySoundEffect("item_loot");
        }
    }

    IEnumerator WaitForSelfDestroy(float time)
    {
        yield return new WaitForSeconds(time);
        SelfDestroy();
    }

    void SelfDestroy()
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Plays the chest animation if one is assigned, then notifies the onChestOpenStart subscriber
    /// if there is one.
    /// </summary>
    void OnChestOpenStart()
    {
        if (_chest != null)
        {
            _chest.Play();
        }

        if (onChestOpenStart != null)
        {
            onChestOpenStart();
        }
    }

    void OnChestOpenEnd()
    {
        if (onChestOpenEnd != null)
        {
            onChestOpenEnd();
        }
    }
}
