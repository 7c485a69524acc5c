/// <summary>
/// Holds one skill-level row: its own id and skill id, level, costs, unlock level, cooldown,
/// element, damage, armor and bullet scales, three generic parameters and description ids.
/// SkillLevelDataList fills the fields from JSON and leaves any absent key at its initializer or
/// default. _elementType stays NONE unless the element string is fire, ice, lightning or poison.
/// _isMaxLevel is set on the row whose level is the highest recorded for its skill.
/// </summary>
public class SkillLevelData
{
    public string           _skillLevelId = string.Empty;
    public string           _skillId = string.Empty;
    public int              _level;
    public int              _costSc;
    public int              _costHc;
    public string           _costItem = string.Empty;
    public int              _costItemCount;
    public int              _unlockLevel;
    public float            _CD;
    public ELEMENT_TYPE     _elementType;
    public float            _skillDamageScale;
    public float            _changeFormPointScale;
    public float            _lv2SADamageReduce;
    public float            _lv2SAPointHPPerc;
    public float            _superArmorDestroyScale;
    public float            _rageCost;
    public int              _bulletCount;
    public float            _bulletRadiusScale;
    public float            _bulletDamageScale;
    public float            _para1Value;
    public float            _para2Value;
    public float            _para3Value;
    public int              _attackNumber = 1;
    public float            _cost;
    public float            _dotDamageTime;
    public int              _effect;
    public float            _godTime;
    public float            _attackEffectTime;
    public float            _chargeTime;
    public float            _skillTime;
    public int              _specialAttackType;
    public float            _speed;
    public string           _descriptionIds = string.Empty;
    public bool             _isMaxLevel;
}
