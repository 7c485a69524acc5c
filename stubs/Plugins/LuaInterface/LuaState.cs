// Stand-in for LuaInterface's LuaState (small working replacement): hands on to NLua, which runs
// real Lua (5.4, native liblua from the KeraLua package) and lets scripts use .NET objects.
using System;

namespace LuaInterface
{
	public class LuaState : IDisposable
	{
		readonly NLua.Lua mLua;

		public LuaState()
		{
			mLua = new NLua.Lua();
			// Lets scripts reach .NET types with import / luanet, as LuaInterface did.
			mLua.LoadCLRPackage();
		}

		/// <summary>
		/// Runs a chunk of Lua code; returns what it returns.
		/// </summary>
		public object[] DoString(string chunk)
		{
			return mLua.DoString(chunk);
		}

		/// <summary>
		/// The global function of that name (dotted paths reach into tables), or null.
		/// </summary>
		public LuaFunction GetFunction(string name)
		{
			NLua.LuaFunction f = mLua.GetFunction(name);
			return f != null ? new LuaFunction(f) : null;
		}

		public void Dispose()
		{
			mLua.Dispose();
		}
	}
}
