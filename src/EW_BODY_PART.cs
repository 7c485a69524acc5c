/// <summary>
/// Part of a large body that can be hit and broken. Parts run from 1 (head, EWCommand.CMD.HURT_HEAD
/// is 500 + 1) and take the five super armour slots 0..4 of AiEpicBoss as value - 1. MAX means every part.
/// </summary>
public enum EW_BODY_PART
{
    none = 0,
    head = 1,
    body = 2,
    leftHand = 3,
    rightHand = 4,
    MAX = 6,
}
