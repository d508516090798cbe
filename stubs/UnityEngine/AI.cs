// Stand-in for Unity's navigation, written for this project: the world is walkable everywhere,
// and an agent walks straight toward its destination at its own height, as on a flat mesh.
namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Always succeeds with the source point, ignoring maxDistance and areaMask; Unity snaps to
        /// the nearest NavMesh point and returns false when none is within range.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        bool hasPath;
        Vector3 destination;

        public float speed = 3.5f;
        public bool updateRotation = true;
        public bool updateUpAxis = true;
        public Vector3 velocity { get; set; }
        public bool pathPending => false;
        public float remainingDistance => hasPath ? Vector3.Distance(transform.position, destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            if (!enabled || !gameObject.activeInHierarchy) return false;
            destination = target;
            hasPath = true;
            return true;
        }

        public void ResetPath()
        {
            hasPath = false;
            velocity = Vector3.zero;
        }

        internal void Step(float deltaTime)
        {
            if (!hasPath || deltaTime <= 0f) return;
            Vector3 toGo = destination - transform.position;
            toGo.y = 0f;
            float step = speed * deltaTime;
            Vector3 move = toGo.magnitude <= step ? toGo : toGo.normalized * step;
            transform.position += move;
            velocity = move * (1f / deltaTime);
            if (toGo.magnitude <= step) hasPath = false;
        }
    }
}
