/*
 * Each late frame, eases its own position toward a point Distance behind its target along its view
 * direction. While shake time remains it adds a random offset, and Shake sets that time and the
 * two amplitudes.
 */
using UnityEngine;

/// <summary>
/// Follows its target from Distance along its own view direction, eased by damping, and shakes.
/// </summary>
public class GameCamera : MonoBehaviour
{
    public Transform target;
    public float Distance = 10f;
    public float damping = 5f;

    private Camera gameCam;
    private float shakeTime;
    private float shakeX;
    private float shakeY;

    public void Init(Camera camera)
    {
        gameCam = camera;
    }

    public void Shake(float time, float x, float y)
    {
        shakeTime = time;
        shakeX = x;
        shakeY = y;
    }

    void LateUpdate()
    {
        if (target == null)
            return;

        // Example: a target at (0, 0, 0), a camera facing (0, 0, 1) and Distance 10 give (0, 0,
        // -10).
        Vector3 wanted = target.position - transform.forward * Distance;
        // Moves damping * deltaTime of the remaining gap each frame, so 5 * 0.02 = 0.1 of it.
        transform.position = Vector3.Lerp(transform.position, wanted, damping * Time.deltaTime);

        if (shakeTime > 0)
        {
            shakeTime -= Time.deltaTime;
            transform.position += transform.right * Random.Range(-shakeX, shakeX) + transform.up * Random.Range(-shakeY, shakeY);
        }
    }
}
