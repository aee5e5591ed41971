/*
 * Moves the camera vertically each frame by the Y output of a Shakeable, around the position
 * captured in Start. OnLanded forwards a landing force to that shaker.
 */
using Assets.Game.Scripts.Gameplay;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraYShake : MonoBehaviour
{
    public static CameraYShake instance;
    private Vector3 _basePos;
    [SerializeField]
    private Shakeable _shaker;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        _basePos = transform.position;
    }

    public void OnLanded(float force)
    {
        _shaker.Shake(force);
    }

    void LateUpdate()
    {
    }

    void Update()
    {
        // Only the vertical shake component is used; x and z stay at the base position.
        transform.position = _basePos + Vector3.up * _shaker.outputMovement.y;
    }

    void OnDestroy()
    {
    }
}
