/*
 * Keeps a flat shadow under a target: each frame it moves to the target's x and z at a fixed
 * ground height and shrinks as the target gets farther away than it was at Start. It disables
 * itself if no target is assigned.
 */
using UnityEngine;

namespace ELBELIA.Motion
{
    public class ToonShadow : MonoBehaviour
    {

        [SerializeField]
        private Transform _target;
        [SerializeField]
        private Color _shadowColor;
        [SerializeField]
        private float _groundHeight;
        [SerializeField]
        private float _scaleDownAmount = 0.3f;

        private Vector3 _baseScale;
        private Vector3 _pos;
        private float _baseTargetHeight;
        /// <summary>
        /// Shadow-to-target distance at Start; only distance beyond this shrinks the shadow.
        /// </summary>
        private float _baseDistance;

        // Use this for initialization
        void Start()
        {
            if (this._target == null)
            {

                print("Didn't attach target for shadow..");
                this.enabled = false;
                return;
            }

            this._baseDistance = Vector3.Distance(transform.position, this._target.transform.position);
            this._baseScale = transform.localScale;

        }

        // Update is called once per frame
        void Update()
        {
            if (this._target == null)
                return;

            this._pos = _target.transform.position;
            this._pos.y = this._groundHeight;

            transform.position = this._pos;

            // With x and z now matching the target, this is the target's height above
            // _groundHeight minus the starting distance.
            var dist = Vector3.Distance(transform.position, _target.transform.position) - this._baseDistance;

            // Each unit beyond the base distance removes 0.12 × _scaleDownAmount of the base
            // scale; with the default 0.3, two extra units remove 7.2% on each axis.
            var add = this._baseScale * dist * this._scaleDownAmount * 0.12f;

            if (dist > 0)
            {
                // Vector3.Min caps the reduction at the base scale per axis, so the scale bottoms
                // out at zero instead of going negative.
                transform.localScale = this._baseScale - Vector3.Min(add, this._baseScale);
            }
            else
            {
                transform.localScale = this._baseScale;
            }

        }
    }
}
