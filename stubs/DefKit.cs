// Stand-in for the DefKit soft-body package: the mass-spring model's node bodies and the mesh
// updater's Initialized event. There is no soft-body simulation.
using System;
using UnityEngine;

namespace DefKit
{
    public class PhysXMassSpringModel : MonoBehaviour
    {
        /// <summary>The ball's node bodies.</summary>
        public Rigidbody[] m_rigidBodies;
    }

    public class PhysXMeshUpdater : MonoBehaviour
    {
        public event Action Initialized;

        void Start() => Initialized?.Invoke();
    }
}
