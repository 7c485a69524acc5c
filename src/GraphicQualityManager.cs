/*
 * Applies the graphics quality level and target frame rate from game settings through static
 * methods; its instance methods do nothing.
 */
using UnityEngine;

public class GraphicQualityManager : MonoBehaviour
{
    public static CharacterGraphicsQuality charQuality;
    public static GraphicsQuality graphicQuality;

    public static QualityConfig qualityConfig;

    public GraphicQualityManager() { }

    void Awake()
    {
        
    }

    // Use this for initialization
    void Start()
    {
        
    }

    public static void InitQualitySettings()
    {
        qualityConfig = GameSettings.Instance.LODSettings.GetQualityConfig();
        int qualityLevel = qualityConfig._lodLevel;
        SetGraphicLOD(qualityLevel);

        int targetFps = qualityConfig._targetFps;
        Application.targetFrameRate = targetFps;
    }

    public static void SetGraphicLOD(int level)
    {
        QualitySettings.SetQualityLevel(level, true);

        int[] shaderLODs = new int[] { 150, 250, 350, 450, 550 };
        int shaderDebugLOD = 650;
        // The level picks a shader LOD from the table, clamped to the last entry: level 2 gives
        // 350 and level 7 gives 550. Debug shader mode uses 650 whatever the level.
        Shader.globalMaximumLOD = GameSettings.Instance.DebugShader ? shaderDebugLOD : shaderLODs[Mathf.Min(level, shaderLODs.Length - 1)];
        graphicQuality = (GraphicsQuality)level;
    }
}
