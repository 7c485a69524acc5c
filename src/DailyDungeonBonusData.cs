/// <summary>
/// Plain data holding one dungeon type's three float multipliers, a promotion text key and two
/// identifiers.
/// </summary>
public class DailyDungeonBonusData {
    public string _id;
    public string _liveOpId;
    public PlayerDailyDungeon.DungeonTypes _dungeonType;
    public float _scMultiplier;
    public float _expMultiplier;
    public float _lootRateMultiplier;
    public string _promtionTextKey;
}
