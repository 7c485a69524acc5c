// Stand-in for UnityEngine.PropertyAttribute (the Unity engine is not rebuilt): base of the field
// attributes that the editor draws; no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
	}
}
