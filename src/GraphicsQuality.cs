/// <summary>
/// Graphics quality, equal to the quality settings level that GraphicQualityManager.SetGraphicLOD
/// sets. Scene shadows need Normal or more.
/// </summary>
public enum GraphicsQuality
{
    Low = 0,
    MID = 1,
    Normal = 2,
}
