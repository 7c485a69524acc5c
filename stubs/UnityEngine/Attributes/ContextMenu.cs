// Stand-in for UnityEngine.ContextMenu (the Unity engine is not rebuilt): editor menu item, no effect here.
using System;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public ContextMenu(string itemName)
		{
			menuItem = itemName;
		}

		public string menuItem { get; private set; }
	}
}
