// Stand-in for the Unity engine's NavMeshAgent: keeps its destination and settings; there is no
// navigation mesh, so it plans no path and does not move by itself. Move and Warp move the transform.
namespace UnityEngine
{
	public class NavMeshAgent : Behaviour
	{
		private Vector3 _destination;
		private bool _hasDestination;

		public float speed { get; set; } = 3.5f;
		public float angularSpeed { get; set; } = 120f;
		public float acceleration { get; set; } = 8f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public float baseOffset { get; set; }
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		/// <summary>Bit mask of the nav mesh layers the agent may walk on.</summary>
		public int walkableMask { get; set; } = -1;
		public bool autoBraking { get; set; } = true;
		public bool autoRepath { get; set; } = true;
		public bool autoTraverseOffMeshLink { get; set; } = true;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public Vector3 velocity { get; set; }

		/// <summary>True between Stop and Resume.</summary>
		public bool isStopped { get; private set; }

		public Vector3 destination
		{
			get { return _hasDestination ? _destination : transform.position; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			_destination = target;
			_hasDestination = true;
			return true;
		}

		public bool hasPath
		{
			get { return _hasDestination; }
		}

		public bool pathPending
		{
			get { return false; }
		}

		public bool isOnNavMesh
		{
			get { return isActiveAndEnabled; }
		}

		public Vector3 desiredVelocity
		{
			get
			{
				if (!_hasDestination || isStopped) return Vector3.zero;
				Vector3 to = _destination - transform.position;
				return to.magnitude <= stoppingDistance ? Vector3.zero : to.normalized * speed;
			}
		}

		public Vector3 nextPosition
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		/// <summary>Straight-line distance to the destination (there is no path to follow).</summary>
		public float remainingDistance
		{
			get { return _hasDestination ? Vector3.Distance(transform.position, _destination) : 0f; }
		}

		public void Stop()
		{
			isStopped = true;
			velocity = Vector3.zero;
		}

		public void Stop(bool stopUpdates)
		{
			Stop();
		}

		public void Resume()
		{
			isStopped = false;
		}

		public void ResetPath()
		{
			_hasDestination = false;
		}

		public void Move(Vector3 offset)
		{
			transform.position += offset;
		}

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			return true;
		}
	}
}
