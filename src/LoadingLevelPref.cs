/*
 * Fills the loading screen with a randomly chosen texture and localized tip when it starts.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadingLevelPref : MonoBehaviour
{
    public List< string > _loadingTextureNames;
    public UITexture _loadingTexture;
    public UILabel _loadingTips;
    public int _maxLoadingTip = 5;

    // Use this for initialization
    void Start()
    {
        // Integer Random.Range excludes its maximum, so the index runs from 0 to Count-1, and the
        // list must hold at least one path.
        string assetPath = _loadingTextureNames[ Random.Range( 0, _loadingTextureNames.Count )];

        object obj = EWDataManager.Instance.LoadData( assetPath );

        _loadingTexture.mainTexture = obj as Texture;

        // With the default of 5, the key runs from IDS_LEVEL_LOADING_TIP_0 to
        // IDS_LEVEL_LOADING_TIP_4.
        string loadingTip = Localization.instance.Get("IDS_LEVEL_LOADING_TIP_" + Random.Range( 0, _maxLoadingTip ) );
        _loadingTips.text = loadingTip;
    }

    // Update is called once per frame
    void Update ()
    {
    }
}
