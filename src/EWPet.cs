/*
 * Equipment that keeps a spawned pet object handed in through SetInstance and destroys it when it
 * is destroyed itself.
 */
using Pathfinding.Util;
using UnityEngine;



public class EWPet : EWEquipmentsBase 
{
    public string _petPath;

    private GameObject _instance;
    
    public void SetInstance(GameObject go)
    {
        _instance = go;
    }

    protected override  void OnDestroy()
    {
        if (_instance != null)
        {
            GameObject.Destroy(_instance);
        }
    }
}
