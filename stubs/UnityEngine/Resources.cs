// Stand-in for UnityEngine.Resources (the Unity engine is not rebuilt): loads by path from the Resources/
// folder beside the build output. Text and binary files come back as TextAsset, images as a plain Texture2D
// (when a texture is asked for; the image is not decoded); prefabs exist only when the host has registered them with RegisterPrefab.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] s_textExtensions = { ".txt", ".json", ".bytes", ".xml", ".lua", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		static readonly string[] s_imageExtensions = { ".png", ".jpg", ".jpeg", ".tga" };

		static readonly Dictionary<string, Object> s_registered = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The Resources folder: "Resources" beside the build output unless the host sets another.</summary>
		public static string RootPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Host: makes an object (a prefab made with EngineHost.CreatePrefab, a material ...) loadable under a path.</summary>
		public static void RegisterPrefab(string path, Object obj)
		{
			s_registered[Normalize(path)] = obj;
		}

		static string Normalize(string path)
		{
			return (path ?? "").Replace('\\', '/').Trim('/');
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = Normalize(path);
			Object registered;
			if (s_registered.TryGetValue(key, out registered) && registered != null && systemTypeInstance.IsInstanceOfType(registered))
				return registered;
			string cacheKey = RootPath + "|" + key + "|" + systemTypeInstance.FullName;
			Object loaded;
			if (s_loaded.TryGetValue(cacheKey, out loaded) && loaded != null)
				return loaded;
			loaded = LoadFile(Path.Combine(RootPath, key), Path.GetFileName(key), systemTypeInstance);
			if (loaded != null)
				s_loaded[cacheKey] = loaded;
			return loaded;
		}

		static Object LoadFile(string fullPathNoExtension, string name, Type type)
		{
			bool wantsTexture = typeof(Texture2D).IsAssignableFrom(type) || type.IsAssignableFrom(typeof(Texture2D));
			bool wantsText = type.IsAssignableFrom(typeof(TextAsset));
			if (wantsText)
			{
				foreach (string ext in s_textExtensions)
					if (File.Exists(fullPathNoExtension + ext))
						return new TextAsset(name, File.ReadAllBytes(fullPathNoExtension + ext));
			}
			if (wantsTexture && type != typeof(Object))
			{
				foreach (string ext in s_imageExtensions)
				{
					if (File.Exists(fullPathNoExtension + ext))
					{
						Texture2D tex = new Texture2D(2, 2);
						tex.name = name;
						return tex;
					}
				}
			}
			if (wantsText && File.Exists(fullPathNoExtension))
				return new TextAsset(name, File.ReadAllBytes(fullPathNoExtension));
			return null;
		}

		/// <summary>Forgets the cached loads (the files are read again on the next Load).</summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			s_loaded.Clear();
			AsyncOperation op = new AsyncOperation();
			op.Complete();
			return op;
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> pair in new List<KeyValuePair<string, Object>>(s_loaded))
				if (ReferenceEquals(pair.Value, assetToUnload))
					s_loaded.Remove(pair.Key);
		}
	}
}
