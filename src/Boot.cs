/*
 * A bootstrap component that, on start, turns event tracing on, resets the asset-bundle mode and
 * server type to Default and loads the "splash" scene. It also holds two immediate-mode debug
 * panels. The first one cycles the bundle source and server type through fixed rings, reads the
 * region, sends a removal request for this device and wipes the cache and saved preferences. The
 * second one checks text against the bad-word filter and flips several global cheat flags. The
 * panels only read and write static settings on other classes, so a choice affects code that reads
 * those settings afterwards.
 */
using System;
using UnityEngine;

public class Boot : MonoBehaviour
{
	/// <summary>
	/// Outcome of the last bad-word check, shown on the button label; false until the button is
	/// first pressed.
	/// </summary>
	bool result;
	/// <summary>
	/// Empty until the Region button is pressed, so the label first reads "Region From : " with
	/// nothing after it.
	/// </summary>
	string countryCode = string.Empty;
	private string testInput = "Input here";

	void Start()
	{
		// The settings are written before the scene load so the splash scene starts with tracing
		// on and both selections at Default.
		EWCheat._enableTraceEvent = true;
		AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.Default;
		SydanoConfigs.CurServerType = SydanoConfigs.ServerType.Default;
		Application.LoadLevel ("splash");
	}


		void Update()
		{
		}

    private class Logger : LoggerSingleton<Logger>
	{
		public Logger()
		{
			SetLoggerName("Booter");
		}
	}
	
	/// <summary>
	/// GUILayout calls only work inside an OnGUI pass; each Button returns true on the click's
	/// frame, so its block runs once per click.
	/// </summary>
	private void GUIGameDebug()
	{
        GUILayout.Label("Build Version:" + AssetBundlesConfig.BuildTag, GUILayout.ExpandWidth(true));
        if (GUILayout.Button("StartGameByUI", GUILayout.Height(100), GUILayout.Width(200)))
        {
            LoggerSingleton<AppLogger>.Info("Sydano Login address  : " + SydanoUtils.LoginServerAddress);
            LoggerSingleton<AppLogger>.Info("Sydano Edge address  : " + SydanoUtils.GetEdgeServerAddress());

            Application.LoadLevel("splash");
        }

		if (GUILayout.Button(("Region From : " + this.countryCode), GUILayout.Height(50), GUILayout.Width(200)))
		{
			this.countryCode = LocalizationInfo.GetCountry();
		}

        if (GUILayout.Button(("Bundles From : " + AssetBundlesConfig.CurrentDebugMode.ToString()), GUILayout.Height(50), GUILayout.Width(200)))
        {
            // Each click moves one step around a closed ring of eight modes, e.g. Default →
            // AbandonedLocalQA → AbandonedPublicDebug → PublicDebug, and PrivateDebug leads back
            // to Default; a value outside the ring stays unchanged.
            switch (AssetBundlesConfig.CurrentDebugMode)
            {
                case AssetBundlesConfig.DebugMode.PublicDebug:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.LocalQA;
                    break;
                case AssetBundlesConfig.DebugMode.LocalQA:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.AmazonChina;
                    break;
                case AssetBundlesConfig.DebugMode.AmazonChina:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.AmazonUS;
                    break;
                case AssetBundlesConfig.DebugMode.AmazonUS:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.PrivateDebug;
                    break;
                case AssetBundlesConfig.DebugMode.PrivateDebug:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.Default;
                    break;
                case AssetBundlesConfig.DebugMode.Default:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.AbandonedLocalQA;
                    break;
                case AssetBundlesConfig.DebugMode.AbandonedLocalQA:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.AbandonedPublicDebug;
                    break;
                case AssetBundlesConfig.DebugMode.AbandonedPublicDebug:
                    AssetBundlesConfig.CurrentDebugMode = AssetBundlesConfig.DebugMode.PublicDebug;
                    break;
            }
        }

		if (GUILayout.Button(("Sydano Server : " + SydanoConfigs.CurServerType.ToString()), GUILayout.Height(50), GUILayout.Width(200)))
		{
			// Same stepping over eight server types: Default → DataDev → LocalDev → LocalQA1 →
			// LocalQA2 → StageCN → StageUS → Submission → Default.
			switch (SydanoConfigs.CurServerType)
			{
			case SydanoConfigs.ServerType.LocalDev:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.LocalQA1;
				break;
			case SydanoConfigs.ServerType.LocalQA1:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.LocalQA2;
				break;
			case SydanoConfigs.ServerType.LocalQA2:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.StageCN;
				break;
			case SydanoConfigs.ServerType.StageCN:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.StageUS;
				break;
			case SydanoConfigs.ServerType.StageUS:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.Submission;
				break;
			case SydanoConfigs.ServerType.Submission:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.Default;
				break;
			case SydanoConfigs.ServerType.Default:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.DataDev;
				break;
			case SydanoConfigs.ServerType.DataDev:
				SydanoConfigs.CurServerType = SydanoConfigs.ServerType.LocalDev;
				break;
			}
		}

        if (GUILayout.Button("Delete me from server", GUILayout.Height(50), GUILayout.Width(200)))
        {
            // The WWW request starts as soon as it is constructed; the URL is the login address
            // plus "/rmdev/" plus this device's unique id, and the response is not read.
            WWW link = new WWW(SydanoUtils.LoginServerAddress + "/rmdev/" + SystemInfo.deviceUniqueIdentifier);
        }

		if (GUILayout.Button("Clean cache", GUILayout.Height(50), GUILayout.Width(200)))
		{
			// CleanCache empties Unity's downloaded-bundle cache, and DeleteAll erases every
			// PlayerPrefs key, including ones stored by other code.
			Caching.CleanCache();
			PlayerPrefs.DeleteAll();
		}
	}
	
    private void GUIFunctionDebug()
	{
		// TextField returns the edited text each frame, so it must be assigned back or typing is
		// lost.
		testInput = GUILayout.TextField(testInput);
		if (GUILayout.Button(("Test Badword : " + this.result), GUILayout.Height(50), GUILayout.Width(200)))
		{
			this.result = UIUtils.IsContainBadWords(this.testInput);
		}

		if (GUILayout.Button(("Download All : " + AssetBundlesManager._startByDownloadAll), GUILayout.Height(50), GUILayout.Width(200)))
		{
			AssetBundlesManager._startByDownloadAll = !AssetBundlesManager._startByDownloadAll;
		}

        if (GUILayout.Button(("Enable Trace Event : " + EWCheat._enableTraceEvent), GUILayout.Height(30)))
		{
			EWCheat._enableTraceEvent = !EWCheat._enableTraceEvent;
		}

		if (GUILayout.Button(("Plugin Config For LocalQA : " + EWCheat._pluginConfigForLocalQA), GUILayout.Height(30)))
		{
			EWCheat._pluginConfigForLocalQA = !EWCheat._pluginConfigForLocalQA;
		}

        if (GUILayout.Button("Skip Tutorial:" + EWCheat._tutorialSkipAll, GUILayout.Height(30)))
		{
			EWCheat._tutorialSkipAll = !EWCheat._tutorialSkipAll;
		}
	}
}
