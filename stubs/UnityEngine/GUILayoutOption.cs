// Stand-in for the Unity engine's GUILayoutOption: a size rule of a layout element (kind and value).
namespace UnityEngine
{
	public sealed class GUILayoutOption
	{
		internal enum Type
		{
			FixedWidth,
			FixedHeight,
			MinWidth,
			MaxWidth,
			MinHeight,
			MaxHeight,
			StretchWidth,
			StretchHeight
		}

		internal readonly Type type;
		internal readonly object value;

		internal GUILayoutOption(Type type, object value)
		{
			this.type = type;
			this.value = value;
		}
	}
}
