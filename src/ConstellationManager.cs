/*
 * Keeps the constellation configs, which are loaded on first access from cached JSON data and then
 * held in a field. ParsePlayerStarMapData marks each config locked or unlocked from the player's
 * star-map table and records what sits in each socket.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConstellationManager : Singleton<ConstellationManager>
{
    private SortedDictionary<string, ConstellationConfig> _configMap;

    public SortedDictionary<string, ConstellationConfig> configMap
    {
        get
        {
            if (null == _configMap)
            {
                _configMap = EWDataManager.Instance.GetDataFromCache<ConstellationDataList>("JsonData/ConstellationData").configMap;
            }
            return _configMap;
        } 
        private set 
        {
            _configMap = value;
        } 
    }

    public void ParsePlayerStarMapData(Hashtable data)
    {
        if (null == data)
        {
            return;
        }

        // A config whose id is absent is marked locked and its sockets are left as they were. A
        // present id unlocks it, and each socket takes the value stored under its socket id, or an
        // empty string when none is stored. "as string" yields null for values that are not
        // strings.
        foreach (KeyValuePair<string, ConstellationConfig> pair in configMap)
        {
            string cid = pair.Key;
            if (!data.ContainsKey(cid))
            {
                pair.Value.unlocked = false;
            }
            else
            {
                pair.Value.unlocked = true;
                Hashtable socketMap = data[cid] as Hashtable;
                for (int i = 0; i < pair.Value.sockets.Count; i ++)
                {
                    ConstellationConfig.Socket socket = pair.Value.sockets[i];
                    if (socketMap.ContainsKey(socket.id))
                    {
                        socket.socketedId = socketMap[socket.id] as string;
                    }
                    else
                    {
                        socket.socketedId = string.Empty;
                    }
                }
            }
        }
    }
}
