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
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public int avoidancePriority { get; set; } = 50;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
		/// <summary>Bit mask of the nav mesh layers the agent may walk on.</summary>
		public int walkableMask { get; set; } = -1;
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

		public void Stop()
		{
			isStopped = true;
			velocity = Vector3.zero;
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
