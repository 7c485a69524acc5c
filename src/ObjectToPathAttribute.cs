using System;
using UnityEngine;

/// <summary>
/// Marks a string field that holds the asset path of an object of _type, so the editor can show
/// an object picker for it. The flag is handed on to the drawer as _flag.
/// </summary>
public class ObjectToPathAttribute : PropertyAttribute
{
    public Type _type;
    public bool _flag;

    public ObjectToPathAttribute(Type type, bool flag = true)
    {
        _type = type;
        _flag = flag;
    }
}
