using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_EDITOR
public class QualityConfig : ScriptableObject
#else
public class QualityConfig
#endif
{
    public int _lodLevel;
    public int _maxEnemyInScreen = 0;
    public int _targetFps = 30;
    public bool _isPostEffect = true;
    public bool _isBloomEnabled = true;
    public bool _isBlurEnabled = true;
    public bool _isShadowEnabled = true;
    public bool _isShadowSceneInteractiveEnabled = true;
    public int _ShadowMapSize = 1024;
}
