/*
 * Stages the destruction of a cage by a character who leaves the background and reappears on the
 * board. DoDestroy stores the cage, places the board animator near the cage's upper-right corner
 * and starts the background exit. The public callbacks then chain the board entry, the cage
 * destruction and the background re-entry. OnReyDestroy needs DoDestroy to have run first, because
 * it acts on the stored cage.
 */
using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using static ObnoNex.Game.WorldRepresentation.Tutorial.TypeActor;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class ReyWreckageAnimController : MonoBehaviour
    {
        [Header("Animators and animations")]
        public Animator backgroundReyAnimator;
        public Animator boardReyAnimator;

        [Header("World constant Offset for board Rey")]
        public Vector3 offset;

        public CageDestroyer destroyer;

        public string backgroundExitTrigger = "Exit";
        public string backgroundEnterTrigger = "Enter";
        public string boardEnterTrigger = "Enter";

        private CagePanel currentCageToDestroy;

        private void Reset()
        {
            destroyer = GetComponent<CageDestroyer>();
        }

        public void OnBackgroundReyExit()
        {
            boardReyAnimator.SetTrigger(boardEnterTrigger);
        }

        public void OnReyDestroy()
        {
            currentCageToDestroy.DestroyCagePanel();
        }

        public void OnBoardReyExit()
        {
            backgroundReyAnimator.SetTrigger(backgroundEnterTrigger);
        }

        /// <summary>
        /// The z of the screen point is its depth from ortographicCamera. ScreenToWorldPoint reuses
        /// that depth as the distance from worldMiddleGroundCamera, and offset is then added in
        /// world units.
        /// </summary>
        protected void SetPositionReyInBoard(Vector3 screenPosition)
        {
            Vector3 positionIn = screenPosition;
            Vector3 positionOut = (Singleton<SWGame>.Instance.worldMiddleGroundCamera.ScreenToWorldPoint(positionIn) + offset);
            boardReyAnimator.transform.position = positionOut;
        }

        protected void BackgroundReyDoOut()
        {
            backgroundReyAnimator.SetTrigger("Exit");
        }

        public void DoDestroy(CagePanel _cage)
        {
            // Kept until OnReyDestroy runs; a later DoDestroy replaces it.
            currentCageToDestroy = _cage;
            SetPositionReyInBoard(Singleton<SWGame>.Instance.ortographicCamera.WorldToScreenPoint(_cage.cagePanelRenderer.cornerUpRight.position));
            BackgroundReyDoOut();
        }
    }
}
