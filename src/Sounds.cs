/*
 * Keeps one source for one-shot effects, one looping source for music and a set of looping sources
 * for ambience, all added to its own object in Awake. Clips are found by name in clips. A name
 * that is not found logs a warning and that sound is skipped.
 */
using UnityEngine;

/// <summary>
/// Plays the game's clips by name: effects, ambience music and looping ambience effects.
/// </summary>
public class Sounds : MonoBehaviour
{
    public static Sounds instance;

    public AudioClip[] clips;

    private AudioSource effects;
    private AudioSource music;
    /// <summary>
    /// Empty at first, so the first PlayAmbienceEffects call has nothing to destroy.
    /// </summary>
    private AudioSource[] ambience = new AudioSource[0];

    void Awake()
    {
        instance = this;
        effects = gameObject.AddComponent<AudioSource>();
        music = gameObject.AddComponent<AudioSource>();
        music.loop = true;
    }

    private AudioClip GetClip(string id)
    {
        // A linear search, so with duplicate names the first clip wins.
        foreach (AudioClip clip in clips)
        {
            if (clip.name == id)
                return clip;
        }

        Debug.LogWarning("Sounds: no clip " + id);
        return null;
    }

    public void Play(string id, float volume, bool randomPitch = false)
    {
        AudioClip clip = GetClip(id);
        if (clip == null)
            return;

        // Random pitch between 0.9 and 1.1; otherwise the pitch goes back to 1 so an earlier
        // random one does not carry over.
        effects.pitch = randomPitch ? Random.Range(0.9f, 1.1f) : 1f;
        effects.PlayOneShot(clip, volume);
    }

    public void PlayAmbienceMusic(string id, float volume)
    {
        AudioClip clip = GetClip(id);
        if (clip == null)
            return;

        music.clip = clip;
        music.volume = volume;
        music.Play();
    }

    public void SetAmbienceMusicVolume(float volume)
    {
        music.volume = volume;
    }

    /// <summary>
    /// Replaces the looping ambience effects with ids.
    /// </summary>
    public void PlayAmbienceEffects(string[] ids, float volume)
    {
        foreach (AudioSource source in ambience)
            Destroy(source);

        ambience = new AudioSource[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            ambience[i] = gameObject.AddComponent<AudioSource>();
            ambience[i].loop = true;
            ambience[i].volume = volume;
            ambience[i].clip = GetClip(ids[i]);
            // A missing clip still keeps its silent source, so ambience[i] stays in step with
            // ids[i].
            if (ambience[i].clip != null)
                ambience[i].Play();
        }
    }
}
