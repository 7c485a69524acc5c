/*
 * Stores attribute names under named groups as a ScriptableObject asset, and flattens them into
 * one list in group order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class UICharacterAttributeGroup
{
    public string _groupName;
    public string[] _attributeNames;
}

public class UICharacterAttributeList : ScriptableObject
{
    public UICharacterAttributeGroup[] groups;

    List<string> allAttrNames;

    /// <summary>
    /// Built on the first call and cached. Duplicates are kept, and later edits to groups are not
    /// reflected in the list.
    /// </summary>
    public List<string> GetAllAttrNames()
    {
        if (allAttrNames == null)
        {
            allAttrNames = new List<string>();
            foreach (UICharacterAttributeGroup g in groups)
            {
                foreach (string attrName in g._attributeNames)
                {
                    allAttrNames.Add(attrName);
                }
            }
        }

        return allAttrNames;
    }

}
