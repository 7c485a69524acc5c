/*
 * Stores a point light's colour, range and intensity, and draws its range as a wire sphere in that
 * colour.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PointLightRender : MonoBehaviour
{
	public Color color = Color.white;
	[Range(0.1f,20)]
	public float range = 10.0f;
	[Range(0,10)]
	public float intensity = 1.0f;

	void Start ()
	{
	
	}
	
	void OnDrawGizmos () {
		Gizmos.color = color;
		Gizmos.DrawWireSphere(transform.position, range);
	}
}
