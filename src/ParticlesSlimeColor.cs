using Assets.Game.Scripts.Gameplay;
using UnityEngine;

/// <summary>
/// Particles take the current slime color, so SlimeBallController.instance must exist before Start.
/// </summary>
[RequireComponent(typeof(ParticleSystem))]
public class ParticlesSlimeColor : MonoBehaviour {
    // Start is called before the first frame update
    void Start()
    {
        var main = GetComponent<ParticleSystem>().main;
        main.startColor = SlimeBallController.instance.GetSlimeColor();
    }
}
