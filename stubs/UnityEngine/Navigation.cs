// Stand-in for Unity's UnityEngine.NavMeshAgent (Unity 4): walks its transform straight to the destination on the x/z plane.

namespace UnityEngine
{
	public enum ObstacleAvoidanceType { NoObstacleAvoidance = 0, MedQualityObstacleAvoidance = 2, HighQualityObstacleAvoidance = 4 }

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float radius = 0.5f;
		public int walkableMask = -1;
		public ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

		Vector3 _destination;
		bool _hasPath, _stopped;

		public bool hasPath { get { return _hasPath; } }

		/// <summary>The straight path from here to the destination.</summary>
		public NavMeshPath path
		{
			get { return new NavMeshPath { corners = _hasPath ? new[] { transform.position, _destination } : new Vector3[0] }; }
		}

		/// <summary>The x/z distance left to the destination (0 without a path).</summary>
		public float remainingDistance
		{
			get
			{
				if (!_hasPath)
					return 0f;
				Vector3 d = _destination - transform.position;
				d.y = 0f;
				return d.magnitude;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			_destination = target;
			_hasPath = true;
			return true;
		}

		// A stopped agent keeps its path and stays stopped, also for a new destination, until Resume.
		public void Stop() { _stopped = true; }
		public void Resume() { _stopped = false; }
		public void ResetPath() { _hasPath = false; }

		// Moves at speed toward the destination, keeping y, and lands exactly on it.
		void Update()
		{
			if (!_hasPath || _stopped)
				return;
			Vector3 pos = transform.position;
			Vector3 target = new Vector3(_destination.x, pos.y, _destination.z);
			transform.position = Vector3.MoveTowards(pos, target, speed * Time.deltaTime);
		}
	}
}
