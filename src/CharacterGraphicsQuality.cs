/// <summary>
/// Character graphics quality held by GraphicQualityManager. No level is named by the code yet.
/// </summary>
public enum CharacterGraphicsQuality
{

}
