/*
 * Names one of 32 switches and keeps one int that the State and Action properties both read and
 * write. The same number therefore reads as a state or an action: 1 is State.Set and Action.Set,
 * while 3 is Action.Random and no named State.
 */
using System;

[System.Serializable]
public class SwitchData
{
    public enum States
    {
        Cleared,
        Set
    }

    public enum Actions
    {
        Clear,
        Set,
        Toggle,
        Random
    }

    public enum SwitchNames
    {
        Switch1,
        Switch2,
        Switch3,
        Switch4,
        Switch5,
        Switch6,
        Switch7,
        Switch8,
        Switch9,
        Switch10,
        Switch11,
        Switch12,
        Switch13,
        Switch14,
        Switch15,
        Switch16,
        Switch17,
        Switch18,
        Switch19,
        Switch20,
        Switch21,
        Switch22,
        Switch23,
        Switch24,
        Switch25,
        Switch26,
        Switch27,
        Switch28,
        Switch29,
        Switch30,
        Switch31,
        Switch32,
        /// <summary>
        /// Equals 32, the number of switch names above it.
        /// </summary>
        Count
    }

    public SwitchData.SwitchNames _name;
    public int _stateAndAction;

    public SwitchData.States State
    {
        get { return (States)_stateAndAction; }
        set { _stateAndAction = (int)value; }
    }

    public SwitchData.Actions Action
    {
        get { return (Actions)_stateAndAction; }
        set { _stateAndAction = (int)value; }
    }
}
