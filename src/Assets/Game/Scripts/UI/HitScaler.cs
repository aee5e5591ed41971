/*
 * Gives a quick pop by setting the scale to hitSize times the scale captured in Awake and tweening
 * back over animationTime, using the inspector curve or an ease-out sine.
 */
using UnityEngine;

namespace Assets.Game.Scripts.UI
{
    public class HitScaler : MonoBehaviour
    {
        private Vector3 baseScale;

        [SerializeField]
        private AnimationCurve customCurve;

        [SerializeField]
        private bool useCustomCurve = false;

        private AnimationCurve curve;

        [SerializeField]
        private float animationTime = 0.1f;

        [SerializeField]
        private float hitSize = 1.1f;

        private void Awake()
        {
            baseScale = transform.localScale;
        }

        public void Hit(float force = 1)
        {
            // Cancelling and restarting from baseScale means repeated hits restart the pop rather
            // than compound it; with hitSize 1.1 each pop peaks at 110%.
            LeanTween.cancel(this.gameObject);
            transform.localScale = baseScale * hitSize;


            if (useCustomCurve)
            {
                LeanTween.scale(this.gameObject, baseScale, animationTime).setEase(customCurve);
            }
            else
            {
                LeanTween.scale(this.gameObject, baseScale, animationTime).setEase(LeanTweenType.easeOutSine);
            }
        }
    }
}
