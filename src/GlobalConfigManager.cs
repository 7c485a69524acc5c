/*
 * Holds typed global settings read from cached config data, in one dictionary per type keyed by
 * id. Start reads the cache and calls Init, which parses each entry's string value according to
 * its declared type; entries of any other type are skipped. The getters index the dictionaries
 * directly, so an unknown id throws KeyNotFoundException, and a second Init with the same ids
 * throws on the duplicate keys.
 */
#define LOGGING_LEVEL_ERROR

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GlobalConfigManager : MonoBehaviour
{
    private static GlobalConfigManager _instance = null;

    public Dictionary<string, bool> _boolDataDict = new Dictionary<string, bool>();
    public Dictionary<string, int> _intDataDict = new Dictionary<string, int>();
    public Dictionary<string, float> _floatDataDict = new Dictionary<string, float>();
    public Dictionary<string, string> _stringDataDict = new Dictionary<string, string>();

    public static GlobalConfigManager Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null)
        {
            LoggerSingleton<AppLogger>.Error("GlobalConfigManager: Another GameLauncher has already been created previously. " + gameObject.name + " is goning to be destroyed.");
            // Only this component is destroyed; its game object stays.
            Destroy(this);
            return;
        }
        _instance = this;
    }

    private void Start()
    {
        GlobalConfigDataObject dataList = EWDataManager.Instance.GetDataFromCache<GlobalConfigDataObject>("JsonData/GlobalConfigData");
        Init(dataList._dataList);
    }

    public int GetInt(string name)
    {
        return _intDataDict[name];
    }

    public string GetString(string name)
    {
        return _stringDataDict[name];
    }

    public bool GetBool(string name)
    {
        return _boolDataDict[name];
    }

    public float GetFloat(string name)
    {
        return _floatDataDict[name];
    }
    public void Init(Hashtable table)
    {
        foreach(DictionaryEntry dictEntry in table)
        {
            GlobalConfigData _globalConfigData = dictEntry.Value as GlobalConfigData;
            // A type string must match "int", "float", "bool" or "string" exactly, case included;
            // a value that fails to parse throws and stops the loop.
            if (_globalConfigData._type == "int")
            {
                _intDataDict.Add(_globalConfigData._id, int.Parse(_globalConfigData._value));
            }
            else if (_globalConfigData._type == "float")
            {
                _floatDataDict.Add(_globalConfigData._id, float.Parse(_globalConfigData._value));
            }
            else if (_globalConfigData._type == "bool")
            {
                _boolDataDict.Add(_globalConfigData._id, bool.Parse(_globalConfigData._value));
            }
            else if (_globalConfigData._type == "string")
            {
                _stringDataDict.Add(_globalConfigData._id, _globalConfigData._value);
            }
        }
    }
}
