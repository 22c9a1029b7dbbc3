/*
 * Holds one cut scene's camera, numeric id and duration in seconds.
 */
using UnityEngine;

public class CutScene : MonoBehaviour
{
	public Camera sceneCamera;
	public int id;
	public float duration = 3;

}
