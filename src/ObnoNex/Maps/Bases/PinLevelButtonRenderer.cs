/*
 * Drives a level pin on the map the same way as the gate pin: it fires Animator triggers for state
 * changes, toggles the sphere collider for clicks and shows its level number. It also faces the
 * camera. It caches its transforms and position at init, and re-aims only when the camera's z has
 * moved and either its shadow is visible or no shadow is set.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

namespace ObnoNex.Maps.Bases
{
    public class PinLevelButtonRenderer : AbstractLevelButtonRenderer
    {
        [Space(5)]
        [Header("References")]
        public Animator animator;
        [Space(5)]
        public GameObject tier1;
        public GameObject tier2;
        public GameObject tier3;

        [Space(5)]
        public NumberRenderer levelIndexRenderer;

        public SphereCollider buttonCollider;

        [Space(5)]
        public Renderer shadow;
        /// <summary>
        /// Set in InitComponent; when false, Update aims the pin without checking visibility.
        /// </summary>
        private bool _shadowExist = false;

        private Transform _transform;
        private Transform _cameraTransform;

        private Vector3 _position, _previousCameraPosition;

        /// <summary>
        /// Fills the cached references that Update reads, so it has to run before the first Update.
        /// The pin position is fixed here, so moving the pin later does not change its aim point.
        /// </summary>
        public override void InitComponent()
        {
            _transform = transform;
            _cameraTransform = Camera.main.transform;
            _position = _transform.position;

            _shadowExist = shadow != null;

            levelIndexRenderer.SetValue((int.Parse(transform.parent.name) + Singleton<MapFSM>.Instance.pathDrawer.nodeNumberToStart).ToString());
        }

        private void Update()
        {
            if ((_shadowExist && shadow.isVisible) || !_shadowExist)
            {
                // Only a change in z triggers a re-aim; a camera moving purely in y keeps the old
                // facing. The cached camera position starts at zero, so the first visible frame
                // re-aims unless the camera sits at z = 0.
                if (_previousCameraPosition.z != _cameraTransform.position.z)
                {
                    _previousCameraPosition = _cameraTransform.position;
                    // The pin's own x is kept, so it pitches toward the camera without turning
                    // sideways.
                    _transform.LookAt(new Vector3(_position.x, _previousCameraPosition.y, _previousCameraPosition.z));
                }
            }
        }

        public override void Activate()
        {
            levelIndexRenderer.Activate();

            buttonCollider.enabled = true;
            animator.SetTrigger("Active");
        }

        public override void DirectActivate()
        {
            levelIndexRenderer.Activate();

            buttonCollider.enabled = true;
            animator.SetTrigger("DirectActive");
        }

        public override void Desactivate()
        {
            animator.SetTrigger("Desactivate");
        }

        public override void Unlock()
        {
            levelIndexRenderer.Activate();

            buttonCollider.enabled = true;
            animator.SetTrigger("Unlock");
        }

        public override void Enable()
        {
            buttonCollider.enabled = true;
        }

        public override void Disable()
        {
            buttonCollider.enabled = false;
        }

        public override void Lock()
        {
            levelIndexRenderer.Deactivate();

            buttonCollider.enabled = false;
            animator.SetTrigger("Lock");
        }

        public override void SetTier(int tierNumber)
        {
            AnimationTier(string.Format("Tier{0}", tierNumber));
        }

        public override void SetAnimateTier(int tierNumber)
        {
            AnimationTier(string.Format("AnimateTier{0}", tierNumber));
        }

        void AnimationTier(string animation)
        {
            animator.SetTrigger(animation);
        }
    }
}
