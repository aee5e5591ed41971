/*
 * Shows a floating score label that drifts away from its start position while fading out, then
 * destroys its own object. Show sets the text and captures the starting color and position. It
 * then drives a LeanTween value from 1 to 0 that sets both position and alpha on every update. At
 * 1 the label sits at its start position with full alpha. At 0 it reaches the move direction plus
 * a random jitter, fully transparent.
 */
using Assets.Scripts.UI;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    public class InstantScoreDisplay : MonoBehaviour
    {
        [SerializeField]
        Vector3 generalMoveDirection;

        [SerializeField]
        TextAdapter scoreText;

        [SerializeField]
        float _showTime = 0.7f;
        
        [SerializeField]
        float randomPosFactor = 0.3f;

        public void Show(string text)
        {
            if (scoreText == null)
            {
                return;
            }

            scoreText.text = text;
            var baseColor = scoreText.color;
            Vector3 basePos = transform.position;
            // Jitter lies inside a sphere whose radius is the move direction's length times
            // randomPosFactor, e.g. length 2 and factor 0.3 give up to 0.6 units.
            Vector3 randomPos = Random.insideUnitSphere * generalMoveDirection.magnitude * randomPosFactor; 
                
            if (gameObject == null)
            {
                return;
            }
            
            LeanTween.value(1, 0, _showTime).setEase(LeanTweenType.easeOutSine).setOnUpdate(
                val =>
                {
                    transform.position =
                        Vector3.Lerp(basePos + generalMoveDirection + randomPos, basePos,
                            val);
                    scoreText.color = new Color(baseColor.r, baseColor.g, baseColor.b, val);
                });

            // Destroy is scheduled at twice the show time, e.g. 1.4 s for the default 0.7 s, so
            // the 0.7 s tween has finished before the object is removed.
            Destroy(gameObject, _showTime * 2);
        }
    }
}
