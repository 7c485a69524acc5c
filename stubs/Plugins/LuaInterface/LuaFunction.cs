// Stand-in for LuaInterface's LuaFunction (small working replacement): a Lua function held by
// NLua; Call passes .NET values in and returns the Lua results.
using System;

namespace LuaInterface
{
	public class LuaFunction : IDisposable
	{
		readonly NLua.LuaFunction mFunction;

		internal LuaFunction(NLua.LuaFunction function)
		{
			mFunction = function;
		}

		public object[] Call(params object[] args)
		{
			return mFunction.Call(args);
		}

		public void Dispose()
		{
			mFunction.Dispose();
		}
	}
}
