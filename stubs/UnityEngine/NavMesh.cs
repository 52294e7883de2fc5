// Stand-in for Unity's navigation: paths are straight lines and agents walk them; a path that a
// solid collider of the scenery cuts is partial (no path-finding around it).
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
			path.status = Physics.Blocked(from, to) ? NavMeshPathStatus.PathPartial : NavMeshPathStatus.PathComplete;
			return true;
		}
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f, acceleration = 8, angularSpeed = 120;
		public int areaMask = -1;
		public bool isStopped, hasPath;
		Vector3 _destination;

		public bool pathPending => false;
		public NavMeshPathStatus pathStatus => path.status;
		public NavMeshPath path
		{
			get { NavMeshPath p = new NavMeshPath(); NavMesh.CalculatePath(transform.position, _destination, areaMask, p); return p; }
		}

		public bool SetDestination(Vector3 target) { _destination = target; hasPath = true; return true; }
		public void Stop() { isStopped = true; }
		public void Resume() { isStopped = false; }
		static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);

		void OnDisable() { hasPath = false; }

		void Update()
		{
			float dt = Time.deltaTime;
			Vector3 pos = transform.position, to = Flat(_destination - pos);
			if (isStopped || !hasPath || dt <= 0 || to.magnitude == 0) return;
			// The agent moves at full speed from the first frame and keeps its height;
			// acceleration is ignored, unlike Unity's agent, which speeds up to speed.
			Vector3 next = Vector3.MoveTowards(pos, pos + to, speed * dt);
			transform.position = next;
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(to), angularSpeed * dt);
			if (next == pos + to) hasPath = false;
		}
	}
}
