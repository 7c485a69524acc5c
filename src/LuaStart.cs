/*
 * Runs a Lua script in its own state. Awake loads the script text at _luaCodePath and executes it,
 * after which Run and OnMessage call the script's global OnStart and OnMessage functions.
 */
using UnityEngine;
using LuaInterface;

public class LuaStart : MonoBehaviour
{
    protected LuaState _lua;
	public string _luaCodePath;

    private void Awake()
    {
		_lua = new LuaState();
		TextAsset asset = EWDataManager.Instance.LoadData(_luaCodePath) as TextAsset;
        _lua.DoString(asset.text);
    }
    
	public void Run(GameObject root)
	{
		LuaFunction func = _lua.GetFunction("OnStart");
		func.Call(root);
	}
    
	public void OnMessage(string message)
	{
		LuaFunction func = _lua.GetFunction("OnMessage");
		func.Call(message);
	}
	
	public void OnMessage(string message, object param1)
	{
		LuaFunction func = _lua.GetFunction("OnMessage");
		func.Call(message, param1);
	}
}
