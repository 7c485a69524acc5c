/*
 * EW_CMD holds a command index and a timestamp, and EW_COMMAND_NETSTREAM adds an AIAgent state, a
 * position and a rotation.
 */
using UnityEngine;

/// <summary> 
/// base object for all EW commands 
/// </summary>
public class EW_CMD
{
    public int _cmdIndex;
    public double timeStamp;
}

public class EW_COMMAND_NETSTREAM : EW_CMD
{
    public AIAgent.STATE _state;
    public Vector3 _currentPosition;
    public Vector3 _currentRotation;

    public EW_COMMAND_NETSTREAM()
    {
    }

    /// <summary>
    /// Copies all five fields, including the two inherited ones; the Vector3 values are structs, so
    /// the copy shares no state with src.
    /// </summary>
    public EW_COMMAND_NETSTREAM(EW_COMMAND_NETSTREAM src)
    {
        _state = src._state;
        _currentPosition = src._currentPosition;
        _currentRotation = src._currentRotation;
        _cmdIndex = src._cmdIndex;
        timeStamp = src.timeStamp;
    }
}
