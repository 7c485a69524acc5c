/*
 * Marker property attribute with no members, so it carries no data of its own.
 */
using UnityEngine;

public class AttackBaseNameAttribute: PropertyAttribute 
{
}
