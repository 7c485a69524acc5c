using UnityEngine;

/// <summary>
/// Marker component with no behaviour of its own, since Start and Update are empty.
/// </summary>
public class CurveObj : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		 
	}
	
	// Update is called once per frame
	void Update () 
	{
		 
	}
}
