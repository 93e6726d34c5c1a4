/*
 * Fires triggers on the board Rey animator: DoActionDestroy fires Action through ReyDoAction, and
 * ReyDoWin fires Win.
 */
using UnityEngine;

using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class ReyDropperAnimController : MonoBehaviour
    {
        [Header("Animators and animations")]
        public Animator boardReyAnimator;

        public DropperDestroyer destroyer;

        public string winTrigger = "Win";
        public string actionTrigger = "Enter";

        /// <summary>
        /// Unity calls Reset in the editor; it fills destroyer from the same GameObject.
        /// </summary>
        private void Reset()
        {
            destroyer = GetComponent<DropperDestroyer>();
        }

        protected void ReyDoAction()
        {
            boardReyAnimator.SetTrigger("Action");
        }

        public void ReyDoWin()
        {
            boardReyAnimator.SetTrigger("Win");
        }

        public void DoActionDestroy()
        {
            ReyDoAction();
        }
    }
}
