// Stand-in for the Unity engine's LayerMask: a bit mask of layers, and the table of layer names.
// Unity reads user layer names from the project's settings; here the host names them (EngineHost.LayerNames).
namespace UnityEngine
{
	public struct LayerMask
	{
		private static readonly string[] s_names = EngineHost.LayerNames;

		static LayerMask()
		{
			s_names[0] = "Default";
			s_names[1] = "TransparentFX";
			s_names[2] = "Ignore Raycast";
			s_names[4] = "Water";
			s_names[5] = "UI";
		}

		private int _mask;

		public int value
		{
			get { return _mask; }
			set { _mask = value; }
		}

		public static implicit operator int(LayerMask mask)
		{
			return mask._mask;
		}

		/// <summary>Index of the named layer, or -1.</summary>
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++)
			{
				if (s_names[i] == layerName) return i;
			}
			return -1;
		}

		/// <summary>Mask of the named layers; unknown names add nothing.</summary>
		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			if (layerNames == null) return mask;
			foreach (string layerName in layerNames)
			{
				int layer = NameToLayer(layerName);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
