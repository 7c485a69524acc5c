// Stand-in for the Unity engine's Shader: a named shader (no GPU code), the table of property ids,
// and the global shader state (keywords and global properties), kept so callers can read it back.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> s_propertyIds = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();
		private static readonly HashSet<string> s_keywords = new HashSet<string>();
		private static readonly Dictionary<int, object> s_globals = new Dictionary<int, object>();

		public static int globalMaximumLOD { get; set; } = int.MaxValue;

		/// <summary>Every shader runs here: nothing is drawn.</summary>
		public bool isSupported
		{
			get { return true; }
		}

		public Shader()
		{
		}

		internal Shader(string name)
		{
			this.name = name;
		}

		/// <summary>The shader of that name; one object per name, made on first use.</summary>
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader shader;
			if (!s_shaders.TryGetValue(name, out shader) || shader == null)
			{
				shader = new Shader(name);
				s_shaders[name] = shader;
			}
			return shader;
		}

		/// <summary>Stable id of a property name for this run.</summary>
		public static int PropertyToID(string name)
		{
			if (name == null) name = string.Empty;
			int id;
			if (!s_propertyIds.TryGetValue(name, out id))
			{
				id = s_propertyIds.Count + 1;
				s_propertyIds[name] = id;
			}
			return id;
		}

		public static void EnableKeyword(string keyword)
		{
			s_keywords.Add(keyword);
		}

		public static void DisableKeyword(string keyword)
		{
			s_keywords.Remove(keyword);
		}

		public static void SetGlobalFloat(string propertyName, float value) { s_globals[PropertyToID(propertyName)] = value; }
		public static void SetGlobalColor(string propertyName, Color value) { s_globals[PropertyToID(propertyName)] = value; }
		public static void SetGlobalVector(string propertyName, Vector4 value) { s_globals[PropertyToID(propertyName)] = value; }
		public static void SetGlobalMatrix(string propertyName, Matrix4x4 value) { s_globals[PropertyToID(propertyName)] = value; }
		public static void SetGlobalTexture(string propertyName, Texture value) { s_globals[PropertyToID(propertyName)] = value; }
	}
}
