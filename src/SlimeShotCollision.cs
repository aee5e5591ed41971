/*
 * Handles a shot striking an object tagged Block. It flings the rigidbody in a random direction
 * with a strong downward push and disables the collider so the hit counts once. It then shrinks
 * the target with an elastic tween, shakes the camera and raises the static Miss event.
 */
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

public class SlimeShotCollision : MonoBehaviour
{
    [SerializeField] private GameObject _target;
    
    public static event System.Action Miss;
    
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag != "Block")
        {
            return;
        }
        
        Rigidbody rb = GetComponent<Rigidbody>();
        rb.velocity = Random.insideUnitSphere * 40 + Vector3.down * 100;
        LeanTween.cancel(_target);
        GetComponent<Collider>().enabled = false;
        LeanTween.scale(_target, Vector3.one * 0.2f, 0.6f).setEaseOutElastic();
        
        print("Hit Block");
        
        Shakeable.instance.Shake(1.5f);
        Miss.SafeInvoke();
    }
}
