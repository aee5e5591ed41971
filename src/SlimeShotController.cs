/*
 * Drives one slime projectile through loading, shooting and impact. Load runs on Start and on
 * every enable: it clears the hit flag, grows the ball, tints and hides the trail, and slides the
 * ball up from below. Shoot cancels those tweens, raises AmmoConsumed, shrinks the ball, shows the
 * trail and plays a sound. The first collision with a Block either colors an uncolored pin and
 * reports HitDetected, or treats an already colored pin as a miss. In both cases it then spawns
 * splatter particles at the contact point.
 */
using System;
using System.Collections;
using Assets.Game.Scripts.Gameplay;
using UnityEngine;
using Random = UnityEngine.Random;

public class SlimeShotController : MonoBehaviour
{
    #region Exposed To Inspector
    [SerializeField]
    [Tooltip("The rigidbody used to for this object's motion")]
    private Rigidbody _rigidbody;
    [SerializeField]
    private TrailRenderer _trail;
    public MeshRenderer _slimeBallRenderer;

    public static event System.Action AmmoConsumed;
    public static event System.Action Miss;
    #endregion

    private const string CENTER_TRIGGER_NAME = "CenterHitTrigger";
    
    /// <summary>
    /// Cleared after its first call, so listeners hear at most one hit from this shot unless they
    /// subscribe again.
    /// </summary>
    public Action<SlimeShotController> HitDetected;

    private int _targetLayer;

    private SlimeShotCollision _slimeShotCollision;
    [SerializeField] private GameObject _splatterParticlesPrefab;
    
    #region MonoBehaviour

    public void SetTargetLayer(int targetLayer)
    {
        _targetLayer = targetLayer;
    }

    private void Start()
    {
        _soundPlayer = GetComponent<SingleSoundPlayer>();
        Load();
    }

    [SerializeField] private float ShootSize = 0.11111f;
    [SerializeField] private float LoadedSize = 0.2f;

    public Transform ContainerTransform
    {
        // Falls back to the ball itself when it has no parent.
        get { return transform.parent ?? transform; }
    }

    public Rigidbody Rigidbody
    {
        get { return _rigidbody; }
    }


    private void OnEnable()
    {
        Load();
    }

    private void Load()
    {
        didHit = false;
        LeanTween.scale(gameObject, Vector3.one * LoadedSize, 0.3f).setEaseOutBack();

        if (!_trail) _trail = GetComponent<TrailRenderer>();
        _trail.startColor = SlimeBallController.instance.GetSlimeColor();
        _trail.endColor = SlimeBallController.instance.GetSlimeColor();
        _trail.enabled = false;

        // Starts three units below its resting spot and tweens up to local Y 0.
        transform.localPosition = Vector3.down * 3;
        LeanTween.moveLocalY(gameObject, 0, 0.16f).setEaseOutCubic();
    }
    
    public void Shoot()
    {
        // Cancelling first stops the load scale and slide, so they cannot override the shot-size
        // tween.
        LeanTween.cancel(gameObject);
        AmmoConsumed.SafeInvoke();
        LeanTween.scale(gameObject, Vector3.one * ShootSize, 0.05f).setEaseInOutSine();
        _trail.enabled = true;
        _soundPlayer.Play();
    }

    private void OnCollisionEnter(Collision collision)
    {
        // didHit limits handling to the first Block contact; Load clears it for the next shot.
        if (didHit || collision.gameObject.tag != "Block")
        {
            return;
        }

        BarrelSideColor colliderColor = collision.collider.GetComponent<BarrelSideColor>();
        if (!colliderColor.IsColored)
        {
            HitDetected.SafeInvoke(this);
            HitDetected = null;
                
            colliderColor.SetColor(SlimeBallController.instance.GetSlimeColor());
            colliderColor.IsColored = true;
            Shakeable.instance.HitBump(1f);
            DeviceVibration.Vibrate(0.4f);
        }
        else
        {
            Rigidbody rb = GetComponent<Rigidbody>();
            // Random spread plus a strong downward push knocks the ball off the pin.
            rb.velocity = Random.insideUnitSphere * 40 + Vector3.down * 100;
            colliderColor.SetColor(Color.red);
            LeanTween.cancel(gameObject);

            GetComponent<Collider>().enabled = false;
            LeanTween.scale(gameObject, Vector3.one * 0.2f, 0.6f).setEaseOutElastic();
            
            Shakeable.instance.Shake(1.5f);
            DeviceVibration.Vibrate(1f);
            Miss.SafeInvoke();
            // Miss is static, so setting it to null drops every subscriber for all shots;
            // listeners must subscribe again to hear a later miss.
            Miss = null;
        }

        didHit = true;
        CreateSplatterParticles(collision.contacts[0].point);
    }

    /// <summary>
    /// Sets gray, waits 0.05 seconds and sets white, four times in a row; the pin ends white.
    /// </summary>
    IEnumerator BadHitSequence(BarrelSideColor colorer)
    {
        for (int i = 0; i < 4; i++)
        {
            colorer.SetColor(Color.gray);
            yield return new WaitForSeconds(0.05f);
            colorer.SetColor(Color.white);
        }
    }

    private void CreateSplatterParticles(Vector3 pos)
    {
        // Parented to the wheel's parent rather than the wheel, so the splatter does not rotate
        // with it. The particles are destroyed after one second.
        var particles = Instantiate(_splatterParticlesPrefab, FerrisWheelController.instance.transform.parent).GetComponent<ParticleSystem>();
        particles.transform.position = pos;
        particles.Play();
        Destroy(particles.gameObject, 1);
    }

    private bool didHit;
    private SingleSoundPlayer _soundPlayer;
    #endregion
    }
