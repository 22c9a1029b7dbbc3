/*
 * Plays sound id at the set volume and pitch option, but only while the object's own active flag
 * is set.
 */
using UnityEngine;

public class AnimationSound : MonoBehaviour
{
    public string id;
    public bool randomPitch;
    public float volume = 1f;

    public void PlaySound()
    {
        if (gameObject.activeSelf)
        {
            Sounds.instance.Play(id, volume, randomPitch);
        }
    }
}
