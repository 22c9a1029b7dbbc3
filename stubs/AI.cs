// Stand-in for Unity's navigation (UnityEngine.AI) and the NavMeshSurface of Unity's NavMesh
// components: there is no mesh; an agent walks straight to its destination at its speed each
// frame while enabled, and building or removing navigation data is only counted.
namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public int areaMask = -1;
        public Vector3 destination;
        public bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        void Update()
        {
            if (!hasPath)
                return;
            transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
            hasPath = transform.position != destination;
        }
    }

    public class NavMeshSurface : Behaviour
    {
        public int buildCount;

        public void BuildNavMesh() { buildCount++; }
    }

    public static class NavMesh
    {
        public static int removeAllCount;

        public static void RemoveAllNavMeshData() { removeAllCount++; }
    }
}
