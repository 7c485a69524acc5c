/*
 * Smooth follow camera driven by two transforms: _movePoint is placed behind the target and
 * _rotatePoint aims at it. InitCamera snaps the camera into place, waits timeDelay seconds across
 * frames and then turns following on; until then LateUpdate does nothing. InitFromFar starts that
 * coroutine with a fixed delay, height and distance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class FollowTarget : MonoBehaviour
{
	public Transform _targetTransform;
	public Transform _rotatePoint;
    public Transform _movePoint;

	protected bool _beActive = false;

	public float _heightDamping = 2.0f;
	public float _rotationDamping = 3.0f;
	public float _distanceToTarget = 5.0f;
	public float _HeightToTarget = 5.0f;
	public float _angleOffset = 30;

	void LateUpdate()
	{
        if (_targetTransform == null || !_beActive)
        {
            return;
        }

        float wantedRotationAngle = _targetTransform.eulerAngles.y;
        // A non-negative _angleOffset fixes the yaw in world space, while a negative one follows
        // the target's facing.
        if (_angleOffset >= 0)
        {
            wantedRotationAngle = _angleOffset;
        }
        // For example, a target at y 2 with _HeightToTarget 5 aims for a height of 6.9.
        float wantedHeight = _targetTransform.position.y + _HeightToTarget - 0.1f;

        float currentRotationAngle = _rotatePoint.eulerAngles.y;
		float currentHeight = _movePoint.position.y;

		// Damp the rotation around the y-axis and the height
		currentRotationAngle = Mathf.Lerp(currentRotationAngle, wantedRotationAngle, _rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, _heightDamping * Time.deltaTime);

		// Convert the angle into a rotation
		Quaternion wanteRotation = Quaternion.Euler(0, currentRotationAngle, 0);
		
		// Set the height of the camera
		Vector3 pos = _targetTransform.position;
		// Moves back from the target along the damped yaw's forward by _distanceToTarget, then
		// replaces the height with the damped value.
		pos -= wanteRotation * Vector3.forward * _distanceToTarget;
		pos.y = currentHeight;
        _movePoint.position = pos;

        // Always look at the target
        _rotatePoint.LookAt(_targetTransform);
	}

    public IEnumerator InitCamera(Transform targ, float timeDelay, float height, float dist)
    {
        _targetTransform = targ;
        _distanceToTarget = dist;

        Vector3 pos = _targetTransform.position;
        Quaternion currentRotation = Quaternion.Euler(0, _angleOffset, 0);
        pos -= currentRotation * Vector3.forward * _distanceToTarget;
        pos.y = _targetTransform.position.y + height;
        _movePoint.position = pos;

        // Height that the camera eases toward once following starts, after the initial snap to the
        // given height.
        _HeightToTarget = 7.0f;
        _rotatePoint.LookAt(_targetTransform);

        while (timeDelay > 0)
        {
            timeDelay -= Time.deltaTime;
            yield return null;
        }
        _beActive = true;
    }

    public void InitFromFar(Transform targ, float height)
    {
        StartCoroutine(InitCamera(targ, 0.1f, 50f, 12f));
    }
}
