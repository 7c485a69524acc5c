/*
 * Makes a pet follow its owner over a NavMesh. Init binds the owner and enables the agent, and
 * StartFollow snaps the pet to the owner's x and z. While following is on, Update steers toward
 * the owner whenever the gap exceeds the minimum distance.
 */
#define LOGGING_LEVEL_ERROR
using UnityEngine;

public class PetAI : MonoBehaviour
{
	public NavMeshAgent _navAgent;
	public ActionController _owner;
	public bool _enableFollow;
	public float _minDistanceWithPlayer = 2;//离主控2米以上才需要跟随
	public float _minSpeed = 2;//宠物追随最低速度
	public float _maxSpeed = 8;//宠物追随最高速度
	private float _currentDistance;
	private Transform _thisTransform;
	
	private void Awake()
	{
		_thisTransform = transform;
		// The agent stays off until Init or StartFollow enables it.
		_navAgent.enabled = false;
	}
	
	public void Init(ActionController owner)
	{
		_owner = owner;
		_enableFollow = true;
		_currentDistance = 0;
		_navAgent = GetComponent<NavMeshAgent>();
		_navAgent.enabled = true;
		_navAgent.Stop();
		_navAgent.avoidancePriority = 99;
	}
	
	public void StartFollow()
	{
		Vector3 v = _thisTransform.localPosition;
		v.x = _owner.ThisTransform.localPosition.x;
		v.z = _owner.ThisTransform.localPosition.z;
		_thisTransform.localPosition = v;
		_navAgent.enabled = true;
		_navAgent.Stop();
	}
	
	private void Update()
	{
		if (_enableFollow)
		{
			_currentDistance = (_owner.ThisTransform.localPosition - _thisTransform.localPosition).magnitude;
			if (_currentDistance > _minDistanceWithPlayer)
			{
				_navAgent.SetDestination(_owner.ThisTransform.localPosition);
				_navAgent.stoppingDistance = _minDistanceWithPlayer;
				//距离越近，速度越慢
				_navAgent.speed = _minSpeed + (_maxSpeed - _minSpeed) * (_currentDistance - _minDistanceWithPlayer) / 100;
			}
		}
		
	}
}
