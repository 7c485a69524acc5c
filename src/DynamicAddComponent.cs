/*
 * On Awake, adds each component named in the list to this object, then removes itself.
 */
using UnityEngine;

public class DynamicAddComponent : MonoBehaviour {

    public string[] componentNames = new string[0];

    void Awake()
    {
        // An empty array adds nothing, and the component still destroys itself.
        foreach (string name in componentNames)
            gameObject.AddComponent(name);
        Destroy(this);
    }   
}
