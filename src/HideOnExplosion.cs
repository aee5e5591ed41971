/*
 * Deactivates its object when LevelManager raises Explosion, subscribing in Start and
 * unsubscribing on destroy.
 */
using UnityEngine;

public class HideOnExplosion : MonoBehaviour
{
    void Start()
    {
        LevelManager.Explosion += OnExplosion;
    }

    void OnExplosion()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        LevelManager.Explosion -= OnExplosion;
    }
}
