// Stand-in for the Unity engine's navigation (UnityEngine), written for this project: there is no baked
// navigation mesh, so the whole ground is walkable. NavMeshAgent moves its object straight toward its
// destination at its speed each frame; NavMesh.SamplePosition returns the point itself; raycasts on the
// mesh hit nothing.
using System;

namespace UnityEngine
{
	public enum NavMeshPathStatus
	{
		PathComplete = 0,
		PathPartial = 1,
		PathInvalid = 2
	}

	public enum ObstacleAvoidanceType
	{
		NoObstacleAvoidance = 0,
		LowQualityObstacleAvoidance = 1,
		HighQualityObstacleAvoidance = 4
	}

	public struct NavMeshHit
	{
		public Vector3 position { get; internal set; }
		public float distance { get; internal set; }
	}

	public static class NavMesh
	{
		public const int AllAreas = -1;

		// The ground is walkable everywhere: the nearest point is the point itself.
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			hit = new NavMeshHit { position = sourcePosition, distance = 0f };
			return true;
		}

		// Nothing blocks a straight line: false, with hit at the end point.
		internal static bool Raycast(Vector3 sourcePosition, Vector3 targetPosition, out NavMeshHit hit, int areaMask)
		{
			hit = new NavMeshHit { position = targetPosition, distance = Vector3.Distance(sourcePosition, targetPosition) };
			return false;
		}
	}

	public sealed class NavMeshAgent : Behaviour, IEngineTick
	{
		[NonSerialized] Vector3 m_destination;
		[NonSerialized] bool m_hasPath;
		[NonSerialized] bool m_stopped;
		[NonSerialized] Vector3 m_velocity;
		[NonSerialized] Vector3 m_desiredVelocity;

		public float speed { get; set; } = 3.5f;
		public float stoppingDistance { get; set; }
		public float radius { get; set; } = 0.5f;
		public int walkableMask { get; set; } = -1;
		public bool updatePosition { get; set; } = true;
		public bool updateRotation { get; set; } = true;
		public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

		public bool pathPending { get { return false; } }
		public bool isPathStale { get { return false; } }
		public bool hasPath { get { return m_hasPath; } }
		public NavMeshPathStatus pathStatus { get { return NavMeshPathStatus.PathComplete; } }
		public Vector3 velocity { get { return m_velocity; } set { m_velocity = value; } }
		public Vector3 desiredVelocity { get { return m_desiredVelocity; } }

		public Vector3 destination
		{
			get { return m_hasPath ? m_destination : transform.position; }
			set { SetDestination(value); }
		}

		public float remainingDistance
		{
			get { return m_hasPath ? Vector3.Distance(transform.position, m_destination) : 0f; }
		}

		// A new destination also ends a Stop (as in Unity 4, where the scripts never call Resume).
		public bool SetDestination(Vector3 target)
		{
			m_destination = target;
			m_hasPath = true;
			m_stopped = false;
			return true;
		}

		public void ResetPath()
		{
			m_hasPath = false;
			m_velocity = Vector3.zero;
			m_desiredVelocity = Vector3.zero;
		}

		public void Stop()
		{
			m_stopped = true;
			m_velocity = Vector3.zero;
		}


		// Moves the object at once to the point and drops the path.
		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			ResetPath();
			return true;
		}

		// Moves the object by offset (no mesh to stay on).
		public void Move(Vector3 offset) { transform.position += offset; }

		// Nothing is in the way on an open mesh: false, with hit at the target.
		public bool Raycast(Vector3 targetPosition, out NavMeshHit hit)
		{
			return NavMesh.Raycast(transform.position, targetPosition, out hit, walkableMask);
		}

		void IEngineTick.Tick(float deltaTime)
		{
			if (!enabled || !m_hasPath) return;
			Vector3 pos = transform.position;
			Vector3 to = m_destination - pos;
			float dist = to.magnitude;
			m_desiredVelocity = dist > stoppingDistance && dist > 1E-05f ? to / dist * speed : Vector3.zero;
			if (m_stopped || deltaTime <= 0f)
			{
				m_velocity = Vector3.zero;
				return;
			}
			if (dist <= stoppingDistance || dist <= 1E-05f)
			{
				m_velocity = Vector3.zero;
				return;
			}
			float step = speed * deltaTime;
			Vector3 next = step >= dist - stoppingDistance ? pos + to / dist * (dist - stoppingDistance) : pos + to / dist * step;
			m_velocity = (next - pos) / deltaTime;
			if (updatePosition) transform.position = next;
			Vector3 flat = new Vector3(to.x, 0f, to.z);
			if (updateRotation && flat.sqrMagnitude > 1E-08f) transform.rotation = Quaternion.LookRotation(flat);
		}
	}

	public sealed class NavMeshObstacle : Behaviour { }
}
