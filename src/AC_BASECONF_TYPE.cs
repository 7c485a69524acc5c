/// <summary>
/// Role of an actor config: the local player or an AI actor, in town or in battle.
/// </summary>
public enum AC_BASECONF_TYPE
{
    TOWN_PLAYER_LOCAL = 0,
    TOWN_AI_PLAYER,
    BATTLE_PLAYER_LOCAL,
    BATTLE_AI_ENEMY_MC,
    BATTLE_AI_INTERACTIVE,
}
