// Stand-in for UnityEngine.RequireComponent (the Unity engine is not rebuilt): AddComponent adds the
// named components first when the object lacks them.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type[] _types;

		public RequireComponent(Type requiredComponent)
		{
			_types = new Type[] { requiredComponent };
		}
	}
}
