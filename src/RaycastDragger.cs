/*
 * Turns a screen press into a push on the slime ball. A press outside the bottom fifth of the
 * screen tweens a strength from 0 to 1 over 0.2 s, passing the world press point to
 * SlimeBallController each frame, and plays a random clip at a pitch between 0.9 and 1.1. The
 * _isTweening flag ignores new presses until the tween completes or the ball is gone.
 */
using Assets.Game.Scripts.Gameplay;
using DefKit;
using UnityEngine;

public class RaycastDragger : MonoBehaviour
{
    public LayerMask m_layer;
    public float SoftSelectionRadius = 5f;
    [SerializeField] PhysXMassSpringModel _physXMassSpringModel;
    [SerializeField]
    AudioClip[] _clips;

    AudioSource _audioSource;

    Vector3 _forcePos;

    void Start() {
        _audioSource = GetComponent<AudioSource>();
    }

    bool _isTweening;
    void Update()
    {
        if (_isTweening)
            return;

        if (Input.GetMouseButtonDown(0)) {
            // Viewport y below 0.2 is the bottom 20% of the screen, where presses are ignored.
            if (Camera.main.ScreenToViewportPoint(Input.mousePosition).y < 0.2f)
                return;

            _isTweening = true;

            Vector3 forcePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            LeanTween.value(gameObject, 0, 1, 0.2f).setEaseInOutSine().setOnUpdate((float val) => {
                if (SlimeBallController.instance == null) {
                    _isTweening = false;
                    return;
                }

                SlimeBallController.instance.ApplyForce(forcePos, val);
            }).setOnComplete(() => _isTweening = false);

            PlaySound();
        }
    }

    void PlaySound() {
        // The integer Random.Range excludes its maximum, so any clip index can be picked.
        _audioSource.clip = _clips[Random.Range(0, _clips.Length)];
        _audioSource.pitch = Random.Range(0.9f, 1.1f);
        _audioSource.Play();
    }

    public class SoftSelection
    {
        public RaycastHit[] _hits;
        public float[] _distances;
    }
}
