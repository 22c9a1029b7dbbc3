using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Walks the player's NavMeshAgent to a point while enabled.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    public void MoveTo(Vector3 point)
    {
        if (!enabled)
            return;

        GetComponent<NavMeshAgent>().SetDestination(point);
    }
}
