/*
 * Makes a barrel piece pop in and later blow apart. With ShouldScale set, it starts at zero scale
 * and eases back to its original scale after StartDelay. On LevelManager's Explosion event it
 * detaches, gains a Rigidbody with a random blast force and spin, and is destroyed two seconds
 * later.
 */
using System.Collections;
using UnityEngine;

public class BarrelSideAnimation : MonoBehaviour
{
    Quaternion _targetRot;
    float _targetZ;

    public float StartDelay = 0.3f;

    Vector3 baseScale;
    public bool ShouldScale = true;

	// Use this for initialization
    void Start()
    {
        // Subscribed before the ShouldScale check, so pieces that do not scale still explode.
        LevelManager.Explosion += Explode;

        if (!ShouldScale)
            return;

        _targetZ = transform.localRotation.eulerAngles.z;

        baseScale = transform.localScale;
        transform.localScale = Vector3.zero;
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart() {
        yield return new WaitForSeconds(StartDelay);

        LeanTween.scale(gameObject, baseScale, 0.3f).setEaseOutBack();
    }

    void Explode() {
        Destroy(gameObject, 2f);

        transform.parent = null;
        var rb = gameObject.AddComponent<Rigidbody>();
        rb.AddExplosionForce(Random.Range(1000f, 5000f), Vector3.zero, 50f);
        rb.angularVelocity = (Random.insideUnitSphere * Random.Range(10f, 850f));
    }

    void OnDestroy() {
        LevelManager.Explosion -= Explode;
    }
}
