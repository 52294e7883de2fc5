// Stand-in for Unity's navigation: paths are straight lines and agents walk them.
namespace UnityEngine
{
	public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

	public class NavMeshPath
	{
		public Vector3[] corners = new Vector3[0];
		public NavMeshPathStatus status = NavMeshPathStatus.PathInvalid;
	}

	public static class NavMesh
	{
		public static bool CalculatePath(Vector3 from, Vector3 to, int areaMask, NavMeshPath path)
		{
			path.corners = new[] { from, to };
			path.status = NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, acceleration = 8, angularSpeed = 120, stoppingDistance;
		public int areaMask = -1;
		public bool isStopped, hasPath;
		public Vector3 velocity;
		Vector3 _destination;

		public Vector3 destination { get => _destination; set => SetDestination(value); }
		public bool pathPending => false;
		public NavMeshPathStatus pathStatus => NavMeshPathStatus.PathComplete;
		public NavMeshPath path
		{
			get { NavMeshPath p = new NavMeshPath(); NavMesh.CalculatePath(transform.position, _destination, areaMask, p); return p; }
		}

		public bool SetDestination(Vector3 target) { _destination = target; hasPath = true; return true; }
		public void Stop() { isStopped = true; velocity = Vector3.zero; }
		public void Resume() { isStopped = false; }
		static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

		void OnDisable() { velocity = Vector3.zero; hasPath = false; }

		void Update()
		{
			float dt = Time.deltaTime;
			Vector3 pos = transform.position, to = Flat(_destination - pos);
			velocity = Vector3.zero;
			if (isStopped || !hasPath || dt <= 0 || to.magnitude <= stoppingDistance) return;
			Vector3 next = Vector3.MoveTowards(pos, pos + to, speed * dt);
			velocity = (next - pos) / dt;
			transform.position = next;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), angularSpeed * dt);
			if (next == pos + to) hasPath = false;
		}
	}
}
