/*
 * Publishes a view-projection matrix and a cookie texture as global shader values every frame, in
 * edit mode too. Shaders can use them to project a spotlight from this transform. When the
 * component is disabled, the matrix is reset to identity.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SpotLightProjector : MonoBehaviour {
	public float Near = 0.1f;
	public float Far = 20f;
	public float Fov = 30f;
	public float Aspect = 1f;

	public Texture2D _texCookie;
	Matrix4x4 world2ProjView;
	Matrix4x4 projM;

	Matrix4x4 correction, matrix_vp;


	void Start () {
		// This matrix computes 0.5 * v + 0.5 on each axis, mapping clip-space -1..1 to 0..1. For
		// example, x = -1 gives 0 and x = 1 gives 1.
		correction = Matrix4x4.identity;
		correction.SetColumn(3, new Vector4(0.5f, 0.5f, 0.5f, 1.0f));
		correction.m00 = 0.5f;
		correction.m11 = 0.5f;
		correction.m22 = 0.5f;
		// Called here, after correction is built, because UpdateMatrix multiplies by correction.
		UpdateSpotLight();
	}
	void OnDrawGizmosSelected() {
		Matrix4x4 temp = Gizmos.matrix;
		// The frustum is drawn in this object's local space, with the same settings used for the
		// matrix. The saved Gizmos.matrix is restored afterwards.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.color = Color.yellow;
		Gizmos.DrawFrustum (Vector3.zero, Fov, Far, Near, Aspect);
		Gizmos.matrix = temp;
	}
	void Update () {
		UpdateSpotLight();
	}

	void UpdateSpotLight()
	{
		UpdateMatrix ();
		Shader.SetGlobalMatrix ("Projector_Matrix_VP", matrix_vp);
		Shader.SetGlobalTexture ("_ProjectorTex", _texCookie);
	}
	void OnDisable()
	{
		Shader.SetGlobalMatrix("Projector_Matrix_VP", Matrix4x4.identity);
	}

	void UpdateMatrix()
	{
		world2ProjView = transform.worldToLocalMatrix;
		projM = Matrix4x4.Perspective(Fov, Aspect, Near, Far);
		
		// Applied right to left: world to local, then perspective, then the remap to 0..1.
		matrix_vp = correction * projM * world2ProjView;
	}
}
