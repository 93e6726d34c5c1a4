/*
 * Drives a gate-style level pin on the map. State changes fire Animator triggers, the sphere
 * collider decides whether the pin can be clicked, and a NumberRenderer shows its level number.
 * Each frame the pin tilts to face the main camera.
 */
using UnityEngine;
using ObnoNex.Maps.Bases.Abstract;
using ElmeNex.Core.Utils;

namespace ObnoNex.Maps.Bases
{
    public class PinGateButtonRenderer : AbstractLevelButtonRenderer
    {
        [Space(5), Header("References")]
        public Animator animator;

        [Space(5)]
        public GameObject tier1;
        public GameObject tier2;
        public GameObject tier3;

        public GameObject barNumLock;

        [Space(5)]
        public NumberRenderer levelIndexRenderer;
        public NumberProgressRenderer textKeysRenderer;

        public SphereCollider buttonCollider;

        public override void InitComponent()
        {
            // The parent's name must parse as an integer, and adding the path's start node number
            // gives the shown number: parent "3" with start 10 shows "13".
            levelIndexRenderer.SetValue((int.Parse(transform.parent.name) + Singleton<MapFSM>.Instance.pathDrawer.nodeNumberToStart).ToString());
        }

        private void Update()
        {
            // The aim point keeps this pin's own x, so the pin only pitches toward the camera and
            // never turns sideways.
            transform.LookAt(new Vector3(transform.position.x, Camera.main.transform.position.y, Camera.main.transform.position.z));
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
            // Leaves the collider and number label as they are; only the animator changes.
            animator.SetTrigger("Desactivate");
        }

        public override void Unlock()
        {
            levelIndexRenderer.Activate();

            buttonCollider.enabled = true;
            animator.SetTrigger("Unlock");
        }

        /// <summary>
        /// Enable and Disable toggle clicking alone, without playing any animation.
        /// </summary>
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
            // Trigger names are built from the number: tier 2 fires "Tier2", and SetAnimateTier(2)
            // fires "AnimateTier2".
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
