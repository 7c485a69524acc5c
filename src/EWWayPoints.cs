/*
 * Component holding a named array of Transforms, with no behaviour of its own.
 */
using UnityEngine;

public class EWWayPoints : MonoBehaviour 
{
    public Transform[] _wayPoints;
    public string _name = string.Empty;
}
