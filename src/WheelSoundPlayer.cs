/*
 * Plays a random tick clip at intervals set by the Ferris wheel's speed, the interval being
 * tickPerSpeed divided by the absolute speed. LevelManager.Explosion stops the ticking for good;
 * it is subscribed in Start and removed in OnDestroy.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class WheelSoundPlayer : MonoBehaviour
{

    public AudioClip[] Clips;
    public float tickPerSpeed = 3;

    private AudioSource _audioSource;
    private float _lastTickTime;
    private float _tickRate;

    private bool _isActive = true;
    // Use this for initialization
    void Start()
    {
        _audioSource = GetComponent<AudioSource>();
        _lastTickTime = Time.time;

        LevelManager.Explosion += Stop;
    }

    private void Update()
    {
        if (_isActive == false)
            return;

        // tickPerSpeed 3 and speed -6 give a tick every 0.5 seconds; a speed of 0 divides to
        // infinity, so no tick plays.
        _tickRate = tickPerSpeed / Mathf.Abs(FerrisWheelController.instance.GetSpeed());
        if (Time.time > _lastTickTime + _tickRate)
        {
            Play();
            // The interval is measured from the last tick, so a late frame delays later ticks
            // instead of bunching them.
            _lastTickTime = Time.time;
        }
    }

    void Stop()
    {
        _isActive = false;
    }

    private void OnDestroy()
    {
        LevelManager.Explosion -= Stop;
    }

    private void Play()
    {
        _audioSource.clip = Clips[Random.Range(0, Clips.Length)];
        _audioSource.Play();
    }
}
