/*
 * Static helpers for script code: one finds child components by a type name resolved with
 * Type.GetType. The others forward to string.Format, with fixed-arity overloads alongside the
 * params form.
 */
using UnityEngine;
using System;

public class LuaUtils
{
	public LuaUtils()
	{
		
	}
	
	public static Component[] GetComponentsInChild(GameObject root, string objType)
	{
        Component[] components = root.GetComponentsInChildren(Type.GetType(objType));
        return components;
	}
    
    public static string StringFromat(string root, params object[] args)
    {
        return string.Format(root, args);
    }
    
    public static string StringFromat(string root, object arg0, object arg1)
    {
        return string.Format(root, arg0, arg1);
    }
    
    public static string StringFromat(string root, object arg0)
    {
        return string.Format(root, arg0);
    }
    
    public static string StringFromat(string root, object arg0, object arg1, object arg2)
    {
        return string.Format(root, arg0,arg1,arg2);
    }
}
