// Stand-in for NGUI's Localization as this game changed it (small working replacement): key to
// text tables per language, read from the TextAsset "<Mode>/<language>" under Resources, lines of
// "KEY = text" ("//" starts a comment line, "\n" in a text is a line break). The game switches
// Mode from the built-in table to the one that comes with the downloaded bundles.
using System.Collections.Generic;
using UnityEngine;

public class Localization
{
	public enum EnumResourcePath
	{
		language_resources,
		language_bundle,
	}

	static Localization mInstance;

	public static Localization instance
	{
		get
		{
			if (mInstance == null) mInstance = new Localization();
			return mInstance;
		}
	}

	/// <summary>
	/// Where the table is read from; Reset reads it again.
	/// </summary>
	public EnumResourcePath Mode = EnumResourcePath.language_resources;

	string mLanguage;
	Dictionary<string, string> mTable;
	Dictionary<string, string> mBuiltIn;

	/// <summary>
	/// Language code, e.g. "en"; kept in PlayerPrefs under "Language".
	/// </summary>
	public string currentLanguage
	{
		get
		{
			if (mLanguage == null) mLanguage = PlayerPrefs.GetString("Language", "en");
			return mLanguage;
		}
		set
		{
			if (string.IsNullOrEmpty(value) || value == mLanguage) return;
			mLanguage = value;
			PlayerPrefs.SetString("Language", value);
			Reset();
		}
	}

	/// <summary>
	/// Reads the current language's table again from the current Mode's place.
	/// </summary>
	public void Reset()
	{
		mBuiltIn = Load(EnumResourcePath.language_resources);
		mTable = Mode == EnumResourcePath.language_resources ? mBuiltIn : Load(Mode);
	}

	Dictionary<string, string> Load(EnumResourcePath path)
	{
		Dictionary<string, string> table = new Dictionary<string, string>();
		TextAsset asset = Resources.Load(path.ToString() + "/" + currentLanguage) as TextAsset;
		if (asset == null)
		{
			Debug.LogWarning("Localization: no table " + path + "/" + currentLanguage);
			return table;
		}
		foreach (string raw in asset.text.Split('\n'))
		{
			string line = raw.TrimEnd('\r');
			if (line.Trim().Length == 0 || line.TrimStart().StartsWith("//")) continue;
			int eq = line.IndexOf('=');
			if (eq <= 0) continue;
			string key = line.Substring(0, eq).Trim();
			string val = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
			table[key] = val;
		}
		return table;
	}

	/// <summary>
	/// Text of the key in the current language (the built-in table fills gaps); the key itself if
	/// neither has it.
	/// </summary>
	public string Get(string key)
	{
		if (string.IsNullOrEmpty(key)) return key;
		if (mTable == null) Reset();
		string val;
		if (mTable.TryGetValue(key, out val)) return val;
		if (mBuiltIn != null && mBuiltIn.TryGetValue(key, out val)) return val;
		return key;
	}

	public static string Localize(string key)
	{
		return instance.Get(key);
	}
}
