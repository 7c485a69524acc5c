// Stand-in for UnityEngine.SerializeField (the Unity engine is not rebuilt): marks a private field as
// saved with the object; Instantiate copies such fields.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}
}
