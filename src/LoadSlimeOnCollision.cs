/*
 * Reloads the current slime through SlimeLoader whenever this object's collider begins a
 * collision.
 */
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

public class LoadSlimeOnCollision : MonoBehaviour
{
    private bool _didCollide = false;

    private void Start()
    {
    }

    private void Update()
    {
    }

    void OnCollisionEnter(Collision col)
    {

        if (_didCollide)
        {
            return;
        }

        SlimeLoader.instance.ReloadSlime();
    }
}
