/*
 * Places the object once at a main-camera viewport position, flattened to z 0.
 */
using UnityEngine;

public class MoveToEdgeOfScreen : MonoBehaviour
{
    public Vector3 ViewportPos;
    void Start()
    {
        Vector3 pos = Camera.main.ViewportToWorldPoint(ViewportPos);
        pos.z = 0f;
        transform.position = pos;
    }

    void Update()
    {
    }
}
