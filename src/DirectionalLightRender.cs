/*
 * Holds a colour and intensity for a directional light. In the editor it draws a small sphere with
 * five parallel rays along the object's forward axis, so the light's direction shows in the scene
 * view.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DirectionalLightRender : MonoBehaviour
{
	public Color color = Color.white;
	public float intensity = 1.0f;

	void Awake ()
	{
	
	}

	void Start ()
	{
	
	}
	
	void OnDrawGizmos () {
		Gizmos.color = Color.white;
		Gizmos.DrawSphere(transform.position, 0.1f);
		Gizmos.DrawRay(transform.position, transform.forward);
		Gizmos.DrawRay(transform.position + Vector3.up * 0.1f, transform.forward);
		Gizmos.DrawRay(transform.position - Vector3.up * 0.1f, transform.forward);
		Gizmos.DrawRay(transform.position + Vector3.left * 0.1f, transform.forward);
		Gizmos.DrawRay(transform.position + Vector3.right * 0.1f, transform.forward);
	}
}
