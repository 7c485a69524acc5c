// Stand-in for UnityEngine.PlayerPrefs (the Unity engine is not rebuilt): keys kept in memory and written
// to PlayerPrefs.json under Application.persistentDataPath by Save (and when the application quits).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string IntType = "int";
		const string StringType = "string";

		static readonly object s_lock = new object();
		static Dictionary<string, string[]> s_values;
		static string s_loadedFrom;

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
		}

		/// <summary>The keys as [type, value] pairs, read from the file on first use.</summary>
		static Dictionary<string, string[]> Values
		{
			get
			{
				string path = FilePath;
				// When persistentDataPath changes, keys not yet saved are dropped and the file
				// under the new path is read instead; Unity keeps a single store for the
				// application.
				if (s_values == null || s_loadedFrom != path)
				{
					s_loadedFrom = path;
					s_values = new Dictionary<string, string[]>();
					try
					{
						if (File.Exists(path))
							s_values = JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path)) ?? new Dictionary<string, string[]>();
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: can't read " + path + ": " + e.Message);
					}
				}
				return s_values;
			}
		}

		static string Get(string key, string type)
		{
			lock (s_lock)
			{
				string[] entry;
				if (key != null && Values.TryGetValue(key, out entry) && entry.Length == 2 && entry[0] == type)
					return entry[1];
				return null;
			}
		}

		static void Set(string key, string type, string value)
		{
			lock (s_lock)
				Values[key] = new string[] { type, value };
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, IntType);
			int result;
			return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Set(key, IntType, value.ToString(CultureInfo.InvariantCulture));
		}

		public static string GetString(string key)
		{
			return GetString(key, "");
		}

		public static string GetString(string key, string defaultValue)
		{
			return Get(key, StringType) ?? defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Set(key, StringType, value ?? "");
		}

		public static bool HasKey(string key)
		{
			lock (s_lock)
				return key != null && Values.ContainsKey(key);
		}

		public static void DeleteKey(string key)
		{
			lock (s_lock)
				if (key != null)
					Values.Remove(key);
		}

		public static void DeleteAll()
		{
			lock (s_lock)
				Values.Clear();
		}

		/// <summary>Writes the keys to the file.</summary>
		public static void Save()
		{
			lock (s_lock)
			{
				string path = FilePath;
				string json = JsonSerializer.Serialize(Values);
				string temp = path + ".tmp";
				File.WriteAllText(temp, json);
				File.Move(temp, path, true);
			}
		}
	}
}
