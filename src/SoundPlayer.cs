/*
 * Plays game sound effects through separate inspector-assigned AudioSources for jumping, landing,
 * caught pigeons and leveling up, plus a pool of roaming sources picked at random.
 */
using UnityEngine;

public class SoundPlayer : MonoBehaviour
{
    [SerializeField]
    private AudioSource coughtPigeonsAS;
    [SerializeField]
    private AudioSource jumpAS;
    [SerializeField]
    private AudioSource landAS;

    [SerializeField]
    private AudioSource levelUpAS;
    [SerializeField]
    private AudioSource bossLevelAS;

    [SerializeField]
    private AudioSource[] pigeonRoamAS;

    [SerializeField]
    private float pitchIncrement = 0.12f;

    // Use this for initialization
    void Start()
    {

    }

    void Awake()
    {

    }

    private void PlayJumpSound()
    {
        jumpAS.Play();
    }

    /// <summary>
    /// Boss landings share the regular landing source.
    /// </summary>
    private void PlayBossLandSound()
    {
        landAS.Play();
    }

    private void PlayLandSound(float f)
    {
        landAS.Play();
    }

    private void PlayRoamSound()
    {
        int rnd = Random.Range(0, pigeonRoamAS.Length);
        // Pitch is set before the playing check, so a roaming sound already running can change
        // pitch mid-play, within 0.9 to 1.1.
        pigeonRoamAS[rnd].pitch = Random.Range(0.9f, 1.1f);
        if (!pigeonRoamAS[rnd].isPlaying)
            pigeonRoamAS[rnd].Play();
    }

    private void PlayFlySound(Collider[] piges)
    {
        coughtPigeonsAS.Play();
    }

    private void PlayLevelUpSound(int l, int nothing)
    {
        levelUpAS.Play();
    }

    private void OnDestroy()
    {        
    }
}
