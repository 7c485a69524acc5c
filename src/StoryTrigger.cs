/*
 * Box-collider trigger that starts the ForceStory on its own object when something enters, by
 * sending "STORY_START" through the dispatcher. In scene preview any entering collider fires it.
 * In play it fires only for a collider that the action-controller manager maps to a living local
 * player; that manager and its members are found by name through reflection and cached after the
 * first lookup. The trigger can turn its collider off after firing. Export and Import move its
 * name, transform, box shape, that flag and the story's own data into a Hashtable and back.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Reflection;

[RequireComponent(typeof(BoxCollider))]
public class StoryTrigger : MonoBehaviour
{
    ForceStory _story;

    /// <summary>
    /// Static, so one switch applies to every trigger at once.
    /// </summary>
    public static bool ScenePreview = false;

    public bool _disabledAfterTriggered = false;//进入一次后禁用

    BoxCollider _collider;

    object actionControllerManagerObj;
    MethodInfo getACByColliderMI;
    PropertyInfo isAlivedPI;
    PropertyInfo isPlayerSelfPI;

    void Awake()
    {
        _collider = base.gameObject.GetComponent<BoxCollider>();
        // Forcing isTrigger makes entering colliders raise OnTriggerEnter instead of physical
        // contacts.
        _collider.isTrigger = true;
    }

    ForceStory EWStory
    {
        get
        {
            // The ForceStory is fetched once and cached; it stays null if the object has none.
            if (_story == null)
            {
                _story = base.gameObject.GetComponent<ForceStory>();
            }
            return _story;
        }
    }

    /// <summary>
    /// Builds a child object on the "Trigger" layer at the parent's origin with identity rotation
    /// and unit scale; Awake runs during AddComponent.
    /// </summary>
    public static StoryTrigger Create(GameObject parent)
    {
        GameObject go = new GameObject("StoryTrigger");  
        go.layer = LayerMask.NameToLayer("Trigger");
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        BoxCollider boxColider = go.AddComponent<BoxCollider>();
        boxColider.isTrigger = true;
        return go.AddComponent<StoryTrigger>();
    }

    public Hashtable Export()
    {
        Hashtable table = new Hashtable();
        BoxCollider boxColider = base.gameObject.GetComponent<BoxCollider>();
        ForceStory fs = base.gameObject.GetComponent<ForceStory>();
        
        table.Add("name", base.gameObject.name);
        // Position is stored in world space while rotation and scale are local; the object needs a
        // ForceStory, whose data goes under "story".
        table.Add("pos", EWCamera.Vector3ToArrayList(base.gameObject.transform.position));
        table.Add("rot", EWCamera.QuaternionToArrayList(base.gameObject.transform.localRotation));
        table.Add("scale", EWCamera.Vector3ToArrayList(base.gameObject.transform.localScale));

        table.Add("center", EWCamera.Vector3ToArrayList(boxColider.center));
        table.Add("size", EWCamera.Vector3ToArrayList(boxColider.size));

        table.Add("disabledAfterTriggered", _disabledAfterTriggered);

        table.Add("story", fs.Export());
        return table;
    }

    public void Import(Hashtable table)
    {
        base.gameObject.name = Convert.ToString(table["name"]);
        Transform trans = base.gameObject.transform;
        trans.localScale = EWCamera.ArrayListToVector3(table["scale"]);
        trans.localRotation = EWCamera.ArrayListToQuaternion(table["rot"]);
        // Scale and rotation are set first, then position in world space to match Export.
        trans.position = EWCamera.ArrayListToVector3(table["pos"]);

        BoxCollider boxCollider = base.GetComponent<BoxCollider>();
        boxCollider.center = EWCamera.ArrayListToVector3(table["center"]);
        boxCollider.size = EWCamera.ArrayListToVector3(table["size"]);
        _disabledAfterTriggered = Convert.ToBoolean(table["disabledAfterTriggered"]);

        Hashtable storyInfo = table["story"] as Hashtable;
        // The story component is looked up by the type name stored in "type" and added by that
        // name if absent or not a ForceStory.
        object component = base.gameObject.GetComponent(Convert.ToString(storyInfo["type"]));
        ForceStory fs = component as ForceStory;
        if (fs == null)
        {
            component = base.gameObject.AddComponent(Convert.ToString(storyInfo["type"]));
            fs = component as ForceStory;
        }
        fs.Import(storyInfo);
    }



    protected virtual void OnTriggerEnter(Collider other)
    {
        if(ScenePreview)//场景编辑器
        {
            ManagerEventDispatcher.SendCommonMsg("STORY_START", EWStory);
            if (_disabledAfterTriggered)
            {
                // With the collider off this box raises no more trigger events.
                base.gameObject.collider.enabled = false;
            }
        }
        else
        {
            if (actionControllerManagerObj == null)
            {
                // Lookups run on the first non-preview entry and are kept in fields so later
                // entries skip reflection.
                Type type = Type.GetType("ActionControllerManager");
                PropertyInfo PI = type.GetProperty("Instance");
                actionControllerManagerObj = PI.GetValue(null, null);
                getACByColliderMI = type.GetMethod("GetACByCollider");                
            }
            if (getACByColliderMI == null)
            {
                // Without a GetACByCollider method every entry ends here without firing.
                return;
            }
            object ac = getACByColliderMI.Invoke(actionControllerManagerObj, new object[] { other });
            if ((isAlivedPI == null) || (isPlayerSelfPI == null))
            {
                Type type = Type.GetType("ActionController");
                isAlivedPI = type.GetProperty("IsAlive");
                isPlayerSelfPI = type.GetProperty("IsLocalPlayer");
            }
            // Each property value is turned into text and parsed, so it must read "True" or
            // "False".
            bool isAlived = (ac != null) && bool.Parse(isAlivedPI.GetValue(ac, null).ToString());
            bool isPlayer = (ac != null) && bool.Parse(isPlayerSelfPI.GetValue(ac, null).ToString());
            if ((ac != null) && isAlived && isPlayer)
            {
                ManagerEventDispatcher.SendCommonMsg("STORY_START", EWStory);
                if (_disabledAfterTriggered)
                {
                    base.gameObject.collider.enabled = false;
                }
            }            
        }        
    }
}
