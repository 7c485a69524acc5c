using UnityEngine;

/// <summary>
/// The central component of a character: it owns the agents (AI, animation, move, avatar...), the
/// attributes and the configs, and turns commands from AI and input into actions.
/// </summary>
public class ActionController : EWObject
{
}
