/*
 * On Awake, adds one component for each name in _managerNames to its own game object and keeps
 * that object across scene loads, so those managers share its lifetime.
 */
using UnityEngine;

public class GlobalManager : MonoBehaviour
{
    public string[] _managerNames;
    public GlobalManager() { }
    private GameObject _gameObject;
    protected static GlobalManager _instance;
    public static GlobalManager Instance
    {
        get
        {
            return _instance;
        }
    }
    private void Awake()
    {
        _instance = this;
        _gameObject = gameObject;
        DontDestroyOnLoad(this);
        foreach(string managerName in _managerNames)
        {
            // Components are added in array order, each resolved from its type name.
            _gameObject.AddComponent(managerName); 
        }
    }
    // Use this for initialization
    void Start()
    {
        
    }

    void Update()
    {

    }
}
