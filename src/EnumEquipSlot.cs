/// <summary>
/// Mount point on a character. The value indexes EWEquipmentsBase's node names (31 of them):
/// hand_left is "node_left_hand", belt "node_belt", back "node_back", damage_main_A/B are "A"/"B".
/// MAX (31) means no slot.
/// </summary>
public enum EnumEquipSlot
{
    hand_left = 5,
    hand_right = 6,
    belt = 14,
    back = 15,
    damage_main_A = 23,
    damage_main_B = 24,
    MAX = 31,
}
