// Stand-in for UnityEngine.ExecuteInEditMode (the Unity engine is not rebuilt): there is no editor, no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}
