/*
 * Tweens a TextAdapter's alpha to a target with a sine ease. Any running tween on that object is
 * cancelled first, and only alpha changes, because the color is captured at the start.
 */
using Assets.Scripts.UI;
using UnityEngine;

public class GenericAnimations : MonoBehaviour
{
    public static void FadeText(TextAdapter adapter, float to = 0f, float time = 0.4f) {
        if (adapter == null)
            return;

        LeanTween.cancel(adapter.gameObject);

        var startColor = adapter.color;

        LeanTween.value(adapter.gameObject, adapter.color.a, to, time).setEase(LeanTweenType.easeInOutSine).setOnUpdate((float val) => {
            if (adapter == null)
                return;

            startColor.a = val;
            adapter.color = startColor;
        });
    }
}
