/*
 * Plays one random clip from Clips on the required AudioSource, optionally at Start.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SingleSoundPlayer : MonoBehaviour
{

    public AudioClip[] Clips;
    public bool PlayOnStart;

    private AudioSource _audioSource;
    // Use this for initialization
    void Start()
    {
        _audioSource = GetComponent<AudioSource>();

        if (PlayOnStart)
            Play();
    }

    public void Play()
    {
        // The integer upper bound is exclusive, so any index up to Length-1 can come up; an empty
        // array makes the indexing throw.
        _audioSource.clip = Clips[Random.Range(0, Clips.Length)];
        _audioSource.Play();
    }
}
