/*
 * Each frame, builds a perspective-times-view matrix from the attached Projector's near plane, far
 * plane and field of view. It publishes the result as the global shader matrix "_Projector1". If
 * no Projector is found, the component disables itself.
 */
using UnityEngine;

public class ProjectorMatrix : MonoBehaviour 
{
    Projector   _projector;
    Transform   _transform;
	
	// Use this for initialization
	void Awake () 
    {
        _transform = GetComponent<Transform>();
        _projector = gameObject.GetComponent<Projector>();
        // Disabling stops Update from running when there is no Projector to read from.
        enabled = _projector != null;
	}

    void OnEnable()
    {
        // Tries the lookup again when re-enabled, in case a Projector was added after Awake.
        if (_projector == null)
        {
            _projector = gameObject.GetComponent<Projector>();
            enabled = _projector != null;
        }
    }
	
    Matrix4x4 GetMatrix(float near, float far, float fov)
    {
        Matrix4x4 V = _transform.worldToLocalMatrix;
        // The aspect ratio is fixed at 1.
        Matrix4x4 P = Matrix4x4.Perspective(fov, 1.0f, near, far);
        // P * V applies the world-to-local transform first and the projection second.
        return P * V;
    }

    // Update is called once per frame
    void Update() 
    {
        if (_projector != null)
        {
            Matrix4x4 matrix = GetMatrix(_projector.nearClipPlane, _projector.farClipPlane, _projector.fieldOfView);
            Shader.SetGlobalMatrix("_Projector1", matrix);
        }
    }
}
