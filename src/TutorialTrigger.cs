/*
 * Box trigger that asks the dispatcher to activate the tutorial named by _tutorialID when a
 * collider enters, and switches itself off once the reply says it was activated. Create builds it
 * on a new child object on the "Trigger" layer with a box trigger. Export and Import carry its
 * transform, box shape and id through a Hashtable.
 */
using System;
using System.Collections;
using UnityEngine;
public class TutorialTrigger : MonoBehaviour
{

    public static TutorialTrigger Create(GameObject parent)
    {
        GameObject go = new GameObject("TutorialTrigger");
        go.layer = LayerMask.NameToLayer("Trigger");
        go.transform.parent = parent.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = Vector3.one;
        BoxCollider boxColider = go.AddComponent<BoxCollider>();
        boxColider.isTrigger = true;
        return go.AddComponent<TutorialTrigger>();        
    }

    public Hashtable Export()
    {
        Hashtable table = new Hashtable();
        BoxCollider boxColider = base.gameObject.GetComponent<BoxCollider>();

        // The id is written under both "name" and "id"; Import reads "name" for the object name
        // and the id, so a round trip keeps the id.
        table.Add("name", _tutorialID);
        table.Add("pos", EWCamera.Vector3ToArrayList(base.gameObject.transform.position));
        table.Add("rot", EWCamera.QuaternionToArrayList(base.gameObject.transform.localRotation));
        table.Add("scale", EWCamera.Vector3ToArrayList(base.gameObject.transform.localScale));

        table.Add("center", EWCamera.Vector3ToArrayList(boxColider.center));
        table.Add("size", EWCamera.Vector3ToArrayList(boxColider.size));
        table.Add("id", _tutorialID);

        return table;
    }

    public void Import(Hashtable table)
    {
        base.gameObject.name = Convert.ToString(table["name"]);
        Transform trans = base.gameObject.transform;
        trans.localScale = EWCamera.ArrayListToVector3(table["scale"]);
        trans.localRotation = EWCamera.ArrayListToQuaternion(table["rot"]);
        // Rotation and scale are applied locally and position in world space, matching how Export
        // wrote them.
        trans.position = EWCamera.ArrayListToVector3(table["pos"]);

        BoxCollider boxCollider = base.GetComponent<BoxCollider>();
        boxCollider.center = EWCamera.ArrayListToVector3(table["center"]);
        boxCollider.size = EWCamera.ArrayListToVector3(table["size"]);
        _tutorialID = Convert.ToString(table["name"]);
    }

    public string _tutorialID;
    void OnTriggerEnter(Collider other)
    {

        // Unity still sends trigger messages to disabled scripts, so this check is what stops
        // repeat activations.
        if(enabled)
        {
            // The reply's first element must be a bool; true disables the component, false keeps
            // it listening for the next entry.
            enabled = !(bool)ManagerEventDispatcher.SendCommonMsg("ACTIVE_TUTORIAL", _tutorialID, other,true)[0];
        }
    }
    
}
