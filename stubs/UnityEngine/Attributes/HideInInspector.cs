// Stand-in for UnityEngine.HideInInspector (the Unity engine is not rebuilt): editor hint, no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}
}
