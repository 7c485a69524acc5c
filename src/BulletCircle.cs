/*
 * Orbits a child transform in a circle around a pivot whose up direction is forced to a chosen
 * axis each frame. BeginRotate puts the child on the circle and starts it; StopRotate halts it,
 * optionally snapping the child to the centre.
 */
using UnityEngine;

public class BulletCircle : MonoBehaviour
{
	protected Transform _thisTransform;
	public  Transform _childTransform;
	public  Transform _rotateTransform;
	public float _radius = 0.5f;
	public float _angleSpeed = 60f;
	public Vector3 _upAxis;
	
	protected float _currentAngle = 0f;
	private bool _beginRotate = false;
	
	void Awake()
	{
		_thisTransform = transform;
	}
	
	public void BeginRotate()
	{
		_beginRotate = true;
		
		if(Vector3.zero == _childTransform.localPosition)
		{
			_childTransform.localPosition = new Vector3(0f, 0f, _radius);
		}
		else
		{
			_childTransform.localPosition = _childTransform.localPosition.normalized * _radius;
		}
	}
	
	public void StopRotate(bool toZeroPoint)
	{
		_beginRotate = false;
		
		if(toZeroPoint)
		{
			_rotateTransform.localRotation = Quaternion.identity;
			_childTransform.transform.position = _thisTransform.position;
		}
	}

	void Update()
	{
		if(_beginRotate)
		{
			_rotateTransform.up = _upAxis;
			
			// Degrees per second become radians, so 60 gives about 1.047 per second; the modulo
			// keeps the angle within one turn.
			_currentAngle += _angleSpeed / 180f * Mathf.PI * Time.deltaTime;
			_currentAngle = _currentAngle % (2f * Mathf.PI);
			
			float xPos = _radius * Mathf.Cos(_currentAngle);
			float zPos = _radius * Mathf.Sin(_currentAngle);
    		_childTransform.localPosition = new Vector3(xPos, 0f, zPos);
		}
	}
}
