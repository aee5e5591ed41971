/*
 * Holds one slime's materials, node mesh choice, node physics values and color as a single set
 * that the Unity inspector can edit.
 */
using UnityEngine;

namespace Assets.Game.Scripts.Gameplay
{
    [System.Serializable]
    public class SlimeMaterialData
    {
        public Material BallMaterial;
        public Material NodeMaterial;
        public NodeMeshType NodeMeshType;
        public float NodeMass;
        public float NodeDrag;
        public float NodeAngularDrag;
        public Color MainColor;
    }
}
