/*
 * Samples a camera position on a path at elapsed time divided by _lifeTime, and returns the origin
 * when the lifetime is not positive.
 */
using UnityEngine;

public class CameraFollowPath : MonoBehaviour
{
	public EWPath _cameraPosCurve;

	public float _lifeTime;

	public Vector3 GetCameraPos(float timeC)
	{
		Vector3 cameraPos = Vector3.zero;
		if (_lifeTime > 0)
		{
			_cameraPosCurve.GetPointOnCurve(out cameraPos, timeC / _lifeTime);
		}
		return cameraPos;
	}
}
