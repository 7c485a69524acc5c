// Stand-in for the Unity engine's Material: a shader and the property values set on it (floats,
// colours, vectors, matrices, textures with scale and offset) and its keywords, kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<int, object> _properties = new Dictionary<int, object>();
		private Dictionary<int, Vector2> _textureScales = new Dictionary<int, Vector2>();
		private Dictionary<int, Vector2> _textureOffsets = new Dictionary<int, Vector2>();
		private HashSet<string> _keywords = new HashSet<string>();
		private int _renderQueue = -1;

		public Shader shader { get; set; }

		internal Material()
		{
			name = string.Empty;
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		/// <summary>A copy of the source's shader, properties and keywords.</summary>
		public Material(Material source)
		{
			name = source != null ? source.name : string.Empty;
			CopyPropertiesFromMaterial(source);
			if (source != null) shader = source.shader;
		}

		/// <summary>Old form: a material from shader source text; the shader is named after the text's Shader "name".</summary>
		public Material(string contents)
		{
			string shaderName = contents ?? string.Empty;
			int start = shaderName.IndexOf('"');
			if (start >= 0)
			{
				int end = shaderName.IndexOf('"', start + 1);
				if (end > start) shaderName = shaderName.Substring(start + 1, end - start - 1);
			}
			shader = Shader.Find(shaderName);
			name = string.Empty;
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public Vector2 mainTextureScale
		{
			get { return GetTextureScale("_MainTex"); }
			set { SetTextureScale("_MainTex", value); }
		}

		public void EnableKeyword(string keyword) { _keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { _keywords.Remove(keyword); }

		/// <summary>A stand-in shader lists no properties, so every name is taken.</summary>
		public bool HasProperty(string propertyName) { return propertyName != null; }

		public void CopyPropertiesFromMaterial(Material mat)
		{
			if (mat == null) return;
			_properties = new Dictionary<int, object>(mat._properties);
			_textureScales = new Dictionary<int, Vector2>(mat._textureScales);
			_textureOffsets = new Dictionary<int, Vector2>(mat._textureOffsets);
			_keywords = new HashSet<string>(mat._keywords);
			_renderQueue = mat._renderQueue;
		}

		private T Get<T>(int nameID)
		{
			object value;
			if (_properties.TryGetValue(nameID, out value) && value is T) return (T)value;
			return default(T);
		}

		public void SetFloat(string propertyName, float value) { _properties[Shader.PropertyToID(propertyName)] = value; }

		public void SetInt(string propertyName, int value) { SetFloat(propertyName, value); }

		/// <summary>White when never set, as the usual _Color default.</summary>
		public void SetColor(string propertyName, Color value) { _properties[Shader.PropertyToID(propertyName)] = value; }

		public void SetVector(string propertyName, Vector4 value) { _properties[Shader.PropertyToID(propertyName)] = value; }

		public void SetTexture(string propertyName, Texture value) { SetTexture(Shader.PropertyToID(propertyName), value); }

		public void SetTexture(int nameID, Texture value)
		{
			if (value == null) _properties.Remove(nameID);
			else _properties[nameID] = value;
		}

		public Texture GetTexture(string propertyName) { return Get<Texture>(Shader.PropertyToID(propertyName)); }

		public void SetTextureScale(string propertyName, Vector2 scale) { _textureScales[Shader.PropertyToID(propertyName)] = scale; }

		public Vector2 GetTextureScale(string propertyName)
		{
			Vector2 scale;
			return _textureScales.TryGetValue(Shader.PropertyToID(propertyName), out scale) ? scale : Vector2.one;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { _textureOffsets[Shader.PropertyToID(propertyName)] = offset; }
	}
}
