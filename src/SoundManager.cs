using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Music and sound effects, with the player's on/off settings kept in PlayerPrefs. Music is taken
/// from the music host when its index lists the track, else from the loaded bundles or Resources
/// ("BGM/" + name); effects from "SFX/" + name. The engine stand-in plays no audio, so a playing
/// sound is the loaded clip held as current.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	private const string PREF_BGM = "sound_bgm_enabled";
	private const string PREF_SFX = "sound_sfx_enabled";
	private const string MUSIC_INDEX_NAME = "index.json";

	private bool _enableBGMForVideo = true;
	private string _currentMusicName = string.Empty;
	private Object _currentMusic;
	private byte[] _currentMusicData;
	private bool _currentMusicLoop;
	// The music host's files (with their extension) by name without it, as PlayBGM names them.
	private Dictionary<string, string> _remoteMusic = new Dictionary<string, string>();
	private Dictionary<string, Object> _effects = new Dictionary<string, Object>();

	public bool EnableBGM
	{
		get { return PlayerPrefs.GetInt(PREF_BGM, 1) == 1; }
		set
		{
			PlayerPrefs.SetInt(PREF_BGM, value ? 1 : 0);
			PlayerPrefs.Save();
			RefreshMusic();
		}
	}

	public bool EnableSFX
	{
		get { return PlayerPrefs.GetInt(PREF_SFX, 1) == 1; }
		set
		{
			PlayerPrefs.SetInt(PREF_SFX, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Off while a video ad plays, muting the music without changing the player's setting.
	/// </summary>
	public bool EnableBGMForVideo
	{
		get { return _enableBGMForVideo; }
		set
		{
			_enableBGMForVideo = value;
			RefreshMusic();
		}
	}

	public string CurrentPlayingMusicName
	{
		get { return _currentMusicName; }
	}

	/// <summary>
	/// Switches the music; fadeTime is the cross-fade in seconds.
	/// </summary>
	public void PlayBGM(string musicName, float fadeTime = 0f, bool loop = true)
	{
		_currentMusicName = musicName;
		_currentMusicLoop = loop;
		_currentMusic = null;
		_currentMusicData = null;
		string fileName;
		if (_remoteMusic.TryGetValue(Path.GetFileNameWithoutExtension(musicName), out fileName))
		{
			StartCoroutine(DownloadMusic(musicName, fileName));
		}
		else
		{
			string path = musicName.Contains("/") ? musicName : "BGM/" + musicName;
			_currentMusic = Zenmetor.AssetBundles.AssetBundles.Load(path);
		}
		RefreshMusic();
	}

	public void PlaySoundEffect(string effectName)
	{
		if (!EnableSFX || string.IsNullOrEmpty(effectName))
		{
			return;
		}
		Object clip;
		if (!_effects.TryGetValue(effectName, out clip))
		{
			clip = Zenmetor.AssetBundles.AssetBundles.Load("SFX/" + effectName);
			_effects[effectName] = clip;
		}
		if (clip == null)
		{
			Logger.Debug("sound effect {0} not found", effectName);
		}
	}

	/// <summary>
	/// Fetches the list of tracks the music host serves (a JSON array of file names).
	/// </summary>
	public void StartDownloadMusicIndex()
	{
		StartCoroutine(DownloadMusicIndex());
	}

	/// <summary>
	/// Effects are looked up again, now that the bundles may hold them.
	/// </summary>
	public void OnBundleDownloaded()
	{
		_effects.Clear();
	}

	private IEnumerator DownloadMusicIndex()
	{
		// The music host's address comes with the serverpost reply.
		while (string.IsNullOrEmpty(AssetBundlesConfig.PublicServerRoot))
		{
			yield return null;
		}
		WWW www = new WWW(AssetBundlesConfig.MusicAddress + "/" + MUSIC_INDEX_NAME);
		yield return www;
		if (!string.IsNullOrEmpty(www.error))
		{
			Logger.Warn("music index not loaded: {0}", www.error);
			yield break;
		}
		ArrayList names = SydanoJson.jsonDecode(www.text) as ArrayList;
		if (names != null)
		{
			foreach (object name in names)
			{
				_remoteMusic[Path.GetFileNameWithoutExtension(name.ToString())] = name.ToString();
			}
		}
	}

	private IEnumerator DownloadMusic(string musicName, string fileName)
	{
		WWW www = new WWW(AssetBundlesConfig.MusicAddress + "/" + fileName);
		yield return www;
		// A later PlayBGM wins over a download still on its way.
		if (_currentMusicName == musicName && string.IsNullOrEmpty(www.error))
		{
			_currentMusicData = www.bytes;
			RefreshMusic();
		}
	}

	private void RefreshMusic()
	{
		bool audible = EnableBGM && _enableBGMForVideo && (_currentMusic != null || _currentMusicData != null);
		Logger.Debug("music {0}{1}: {2}", _currentMusicName, _currentMusicLoop ? " (loop)" : string.Empty, audible ? "playing" : "silent");
	}

	private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("SoundManager");
		}
	}
}
