using UnityEngine;

public class ScaleAppearance : MonoBehaviour
{
    Vector3 baseScale;

    [SerializeField]
    private float _duration = 0.33f;
    // Start is called before the first frame update
    void Start()
    {
        // Records the authored scale, then grows to it from zero with an overshoot ease.
        baseScale = transform.localScale;
        transform.localScale = Vector3.zero;

        LeanTween.scale(gameObject, baseScale, _duration).setEase(LeanTweenType.easeOutBack);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
