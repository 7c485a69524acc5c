/*
 * Runs a loading screen: it shows the game logo, starts plugins, records the game start time and
 * plays the looping main theme, then shows a random localized tip every five seconds. Each frame
 * it copies the asset bundle download progress onto a bar and a percentage label, and on destroy
 * it unloads the splash texture.
 */
using System;
using System.Collections;
using UnityEngine;

public class UISplashLoading : MonoBehaviour
{
    private const string _localizeKeyPrefix = "IDS_TIPS_LOADING_";
    //settings
    public GameObject _uiLoadingObj = null;
    public UIProgressBar _progressSlider = null;
    public UILabel _loadingTips = null;
    public UILabel _loadingProgress = null;

    [SerializeField, HideInInspector]
    public UITexture _splashTexture = null;
    [SerializeField, HideInInspector]
    public UITexture _logo = null;


    private string _localizeKey = "IDS_TIPS_LOADING_General_01";

    private void Start()
    {
        _logo.mainTexture = UIUtils.GetGameLogoTexture();

        //Tips
        StartCoroutine(GenerateTips());

        PluginManager.Instance.InitPluginAfterStart();
        PluginManagerConst.GameStartTime = DateTime.Now;

        //start bgm
        SoundManager.Instance.PlayBGM("BGM/bgm_main_theme.mp3", 0.0f, true);
    }

    private void Update()
    {
        if (_progressSlider != null)
        {
            // Progress is read as a 0–1 fraction and passed straight to the bar.
            _progressSlider.value = AssetBundlesManager.Instance.GetProgressOfDownloading();
        }

        if (_loadingProgress != null)
        {
            // The fraction is scaled by 100 and truncated by the int cast, so 0.437 shows as
            // "43%".
            _loadingProgress.text = (int)(AssetBundlesManager.Instance.GetProgressOfDownloading() * 100) + "%";
        }
    }

    protected IEnumerator GenerateTips()
    {
        while (true)
        {
            // Checked on every pass, so the coroutine ends if the label is missing or has been
            // destroyed.
            if (null == _loadingTips)
            {
                yield break;
            }

            GenerateKey();
            _loadingTips.text = Localization.instance.Get(_localizeKey);

            yield return new WaitForSeconds(5.0f);
        }
    }

    protected void GenerateKey()
    {
        int index = NGUITools.RandomRange(1, 12);
        // Pads single digits to match the two-digit key suffixes: 7 gives "General_07" and 11
        // gives "General_11".
        string sIndex = index < 10 ? "0" + index.ToString() : index.ToString();
        _localizeKey = "IDS_TIPS_LOADING_General_" + sIndex;
    }

    void OnDestroy()
    {
        Resources.UnloadAsset(_splashTexture.mainTexture);
    }
}
