/*
 * Equipment type that adds nothing to its base class.
 */
using Pathfinding.Util;
using UnityEngine;



public class EWWing : EWEquipmentsBase 
{
}
