/*
 * Shakes this object's position around a base position captured in Start, with the last Shakeable
 * to wake stored as the static instance. Shake adds force and tweens decay from 1 to 0 over
 * shakeDuration; while shouldShake is true, Update calls WorkIt, which mixes four sine waves
 * scaled by decay into outputMovement and outputRotation and places the object at base plus
 * offset. The tween's completion clears the force and offset. HitBump cancels any tween, ends the
 * shake and bounces the object up by force units before settling at the base height. Pressing S
 * calls Shake(1).
 */
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    public class Shakeable : MonoBehaviour {
        /// <summary>
        /// Each Awake overwrites this, so with several Shakeables the last to wake is the one
        /// reached through it.
        /// </summary>
        public static Shakeable instance;

        [Header("Configuration")]
        [Range(0.001f, 5)] public float masterSpeed = 1;
        [Range(0.001f, 5)] public float masterSize = 1;
        [Range(0.001f, 5)] public float shakeDuration = 1;
        [Range(0.001f, 5)] public float rotationAmount = 2;
        [HideInInspector] public Vector3 outputMovement;
        [HideInInspector] public Quaternion outputRotation;
        [HideInInspector] public bool shouldShake = false;

        /// <summary>
        /// Runs from 1 at the start of a shake toward 0; it scales both the wave frequencies and
        /// their amplitudes.
        /// </summary>
        float decay = 1.0f;
        /// <summary>
        /// Sine phases are measured from this time, so each new Shake restarts the waves.
        /// </summary>
        float timeOfShake;
        float shakeForce;

        float rotor1, rotor2, rotor3, rotor4;
        Vector3 _basePosition;

        #region Builtin Methods

        private void Awake() {
            instance = this;
        }

        private void Start() {
            _basePosition = transform.position;
        }

        private void Update() {
            if (Input.GetKeyDown(KeyCode.S)) {
                Shake(1);
            }
            if (shouldShake == false)
                return;
            WorkIt();
        }
        #endregion

        public void Shake(float force) {
            // Cancelling also drops the previous tween's completion, so a new Shake adds to
            // whatever force remains instead of clearing it first.
            LeanTween.cancel(gameObject);
            shakeForce += force;
            decay = 1;
            timeOfShake = Time.time;
            shouldShake = true;
            LeanTween.value(gameObject, 1, 0, shakeDuration).setEase(LeanTweenType.easeOutSine).setOnUpdate((float val) => { decay = val; }).setOnComplete(() =>
            {
                shouldShake = false;
                shakeForce = 0;
                outputMovement = Vector3.zero;
            });
        }

        public void HitBump(float force) {
            LeanTween.cancel(gameObject);
            // The cancel also drops a running shake's completion, so the shake ends here and its
            // offset is undone before the bounce, which ends at the base Y.
            shouldShake = false;
            shakeForce = 0;
            outputMovement = Vector3.zero;
            transform.position = _basePosition;
            // Rises force units in 0.03 seconds, then settles back to base Y in 0.3 seconds; force
            // 0.5 lifts half a unit.
            LeanTween.moveY(gameObject, _basePosition.y + 1f*force, 0.03f).setEaseOutBack().setOnComplete(() =>
            {
                LeanTween.moveY(gameObject, _basePosition.y, 0.3f).setEaseOutBack();
            });
        }

        void WorkIt() {
            // The four frequencies (200, 300, 220, 150) differ so x, y and rotation don't move in
            // step; decay slows and shrinks them together.
            rotor1 = Mathf.Sin((Time.time - timeOfShake) * (200 * decay) * masterSpeed) * decay;
            rotor2 = Mathf.Sin((Time.time - timeOfShake) * (300 * decay) * masterSpeed) * decay;
            rotor3 = Mathf.Sin((Time.time - timeOfShake) * (220 * decay) * masterSpeed) * decay;
            rotor4 = Mathf.Sin((Time.time - timeOfShake) * (150 * decay) * masterSpeed) * decay;
            outputMovement.x = rotor1 * masterSize * shakeForce;
            outputMovement.y = rotor2 * masterSize * shakeForce;
            // Force is multiplied by decay every frame, so it falls faster than decay alone: at
            // decay 0.5 it halves each frame.
            shakeForce *= decay;
            // The angle is rotor3 times force times rotationAmount degrees, about an axis that
            // tilts from back toward up with rotor4.
            outputRotation = Quaternion.AngleAxis(rotor3 * shakeForce * rotationAmount, Vector3.back + Vector3.up*rotor4*rotationAmount);
            // Position is set from the base each frame, never accumulated, so offsets can't drift.
            transform.position = _basePosition + outputMovement;
        }

    }
}
