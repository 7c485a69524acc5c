/// <summary>
/// Index of a battle HUD button, as the "ENABLE_BUTTON" message takes it (0 attack, 2 defence,
/// 3 floating skill, 4 damage skill). BTN_BREAK is the rage (change form) button.
/// </summary>
public enum BTN_TYPE
{
    BTN_BREAK = 5,
}
