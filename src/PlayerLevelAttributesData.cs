/*
 * Holds one level's XP and up to four attack, defence and HP entries.
 */
using System;

public class PlayerLevelAttributesData
{
    public int _xp;
    public Attribute[] _itemAttribute = new Attribute[4];
    
    public class Attribute
    {
        public int _attack = 0;
        public int _defence = 0;
        public int _hp = 0;
    }
}
