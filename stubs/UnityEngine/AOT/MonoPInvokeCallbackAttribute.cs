// Stand-in for AOT.MonoPInvokeCallbackAttribute (the Unity engine is not rebuilt): marks a static method
// that native code calls back; needed only by ahead-of-time compilers, no effect here.
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class MonoPInvokeCallbackAttribute : Attribute
	{
		public MonoPInvokeCallbackAttribute(Type type)
		{
		}
	}
}
