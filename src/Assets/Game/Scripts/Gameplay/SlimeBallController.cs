/*
 * Controls how a slime ball built from child node objects looks and behaves physically. A material
 * setup chosen by index sets the ball renderer's material and reconfigures every cached child
 * node's rigidbody values, model visibility, mesh, material and a random model scale. Indices
 * above the last setup are clamped to it. Awake caches the nodes and renderer, publishes the
 * static instance, and applies SlimeIndexAtStart when it is non-zero. Number keys 1 to 5 switch
 * setups at runtime, and ApplyForce pushes the rigidbodies relative to a point.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    public class SlimeBallController : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake; with several controllers, the last one to awake is kept.
        /// </summary>
        public static SlimeBallController instance;

        [SerializeField, Tooltip("All slime material setups")]
        private SlimeMaterialData[] _slimeMaterialDatas;

        [SerializeField, Tooltip("Node meshes by type")]
        private NodeMeshes[] _nodeMeshes;

        [SerializeField, Tooltip("The defkit mesh updater component")]
        private DefKit.PhysXMeshUpdater _meshUpdater;

        /// <summary>
        /// Filled once in Awake, so SetupNodes only reaches nodes that were children at that
        /// moment.
        /// </summary>
        private SlimeBallNodeController[] _slimeBallNodeControllers;
        private MeshRenderer _meshRenderer;
        public int SlimeIndexAtStart;
        /// <summary>
        /// Index read by GetSlimeColor; only SetSlimeMaterial writes it, not the number-key
        /// switches in Update.
        /// </summary>
        private int _currentSlimeIndex;

        private void Awake()
        {
            _slimeBallNodeControllers = GetComponentsInChildren<SlimeBallNodeController>();
            _meshRenderer = GetComponent<MeshRenderer>();
            _meshUpdater.Initialized += OnMeshUpdaterInitialized;
            instance = this;
            // Index 0 is skipped here, so setup 0 is not applied from Awake.
            if (SlimeIndexAtStart != 0)
            {
                SetSlimeMaterial(SlimeIndexAtStart);
            }
        }

        /// <summary>
        /// The index is stored clamped to the last setup, as TryApplyMaterialDataIndex clamps it.
        /// </summary>
        public void SetSlimeMaterial(int i)
        {
            TryApplyMaterialDataIndex(i);
            // For example, with 4 setups a call with 12 applies and stores index 3.
            _currentSlimeIndex = Mathf.Min(i, _slimeMaterialDatas.Length - 1);
        }

        public void ApplyForce(Vector3 t, float val)
        {
            // Queried on every call; GetComponentsInChildren also returns a rigidbody on this
            // object itself.
            var nodes = GetComponentsInChildren<Rigidbody>();
            foreach (var node in nodes)
            {
                // The vector points from t toward the node and is 1.6 times their distance, so
                // farther nodes get stronger pushes. For example, a node at (2,0,0) with t at the
                // origin gets (3.2,0,0) times val.
                var direction = -(t - node.transform.position) * 1.6f;
                // Dropping z keeps the push in the XY plane.
                direction.z = 0;
                node.AddForce(direction * val);
            }
        }

        public Material GetSlimeMaterial()
        {
            // Unity's Renderer.material returns this renderer's own material instance, not the
            // shared asset.
            return _meshRenderer.material;
        }

        public Color GetSlimeColor()
        {
            // Uses the stored index, so after a number-key switch the color can belong to a
            // different setup than the one shown.
            return _slimeMaterialDatas[_currentSlimeIndex].MainColor;
        }

        private void OnMeshUpdaterInitialized()
        {
        }

        void Update()
        {
            // Only the first matching key in a frame is applied, because each branch returns.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                TryApplyMaterialDataIndex(0);
                return;
            }

            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                TryApplyMaterialDataIndex(1);
                return;
            }

            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                TryApplyMaterialDataIndex(2);
                return;
            }

            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                TryApplyMaterialDataIndex(3);
                return;
            }

            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                TryApplyMaterialDataIndex(4);
            }
        }

        private void TryApplyMaterialDataIndex(int index)
        {
            // Clamped to the last setup, so a too-high index applies the final entry.
            var dataIndex = Mathf.Min(index, _slimeMaterialDatas.Length - 1);
            var materialData = _slimeMaterialDatas[dataIndex];

            _meshRenderer.material = materialData.BallMaterial;

            SetupNodes(materialData);
        }

        private void SetupNodes(SlimeMaterialData materialData)
        {
            bool showModel = materialData.NodeMeshType != NodeMeshType.None;
            Mesh mesh = null;
            if (showModel)
            {
                // LINQ First throws InvalidOperationException when no entry has the requested mesh
                // type.
                mesh = _nodeMeshes.First(nodeMesh => nodeMesh.MeshType == materialData.NodeMeshType).Mesh;
            }

            foreach (var node in _slimeBallNodeControllers)
            {
                // Random model scale in the range 0.5 to 2.0.
                float scale = 0.5f + UnityEngine.Random.value * 1.5f;
                // With a non-zero start index, every node gets mass 1 and drag 3 instead of the
                // setup's values.
                if (SlimeIndexAtStart != 0)
                {
                    materialData.NodeDrag = 3;
                    materialData.NodeMass = 1;
                }
                // Passes the ball's world position so the node can pull its model slightly toward
                // the centre.
                node.Setup(materialData.NodeMass, materialData.NodeDrag, materialData.NodeAngularDrag, showModel, scale,
                    mesh, materialData.NodeMaterial, transform.position);
            }
        }

        private void OnDestroy()
        {
            if (_meshUpdater != null)
            {
                _meshUpdater.Initialized -= OnMeshUpdaterInitialized;
            }
        }
    }

    /// <summary>
    /// Pairs a node mesh type with its mesh; SetupNodes looks up the first entry whose type
    /// matches.
    /// </summary>
    [Serializable]
    public class NodeMeshes
    {
        public NodeMeshType MeshType;
        public Mesh Mesh;
    }
}
