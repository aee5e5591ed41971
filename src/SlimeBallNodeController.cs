/*
 * Configures one slime node. Setup applies rigidbody mass, drag and angular drag. It then either
 * hides the node's model or shows it with the given scale, mesh and material.
 */
using UnityEngine;

public class SlimeBallNodeController : MonoBehaviour
{
    [SerializeField]
    private Rigidbody _rigidbody;

    [SerializeField]
    private Joint[] _joints;

    [SerializeField]
    private Transform _modelTransform;

    [SerializeField]
    private MeshRenderer _modelRenderer;

    [SerializeField]
    private MeshFilter _modelMesh;

    private void Awake()
    {
        // Joints found in children replace any serialized array.
        _joints = GetComponentsInChildren<Joint>();
    }

    public void Setup(float mass, float drag, float angularDrag, bool showModel, float modelScale = 1f, Mesh mesh = null, Material material = null, Vector3 parentPosition = default(Vector3))
    {
        _rigidbody.mass = mass;
        _rigidbody.drag = drag;
        _rigidbody.angularDrag = angularDrag;
        _modelTransform.gameObject.SetActive(showModel);
        if (!showModel)
        {
            return;
        }
        _modelTransform.localScale = Vector3.one * modelScale;
        // Moves the model 8% toward the parent, e.g. x 10 toward 0 becomes 9.2; repeated calls
        // move it further.
        _modelTransform.position = Vector3.Lerp(_modelTransform.position, parentPosition, .08f);
        _modelMesh.mesh = mesh;
        _modelRenderer.material = material;
    }
}
