/*
 * Moves a character from the background onto the board when the board extender is about to awake
 * its expandable pieces. That event fires the background Exit trigger. OnBackgroundReyExit then
 * fires the board entry trigger, and OnBoardReyExit fires the background entry trigger, so the two
 * animators hand off in turn. The handler is added in InitComponent and removed in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class ReyWreckageController : AbstractIdleActorController
    {
        [Header("Animators and animations")]
        public Animator backgroundReyAnimator;
        public Animator boardReyAnimator;

        [Header("World constant Offset for board Rey")]
        public Vector3 offset;

        public string backgroundExitTrigger = "Exit";
        public string backgroundEnterTrigger = "Enter";
        public string boardEnterTrigger = "Enter";

        protected override void InitComponent()
        {
            base.InitComponent();
            BoardExtenderController.OnPreAwakeAllExpandableBoardPieces += HandleOnPreAwakeAllExpandableBoardPieces;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            BoardExtenderController.OnPreAwakeAllExpandableBoardPieces -= HandleOnPreAwakeAllExpandableBoardPieces;
        }

        /// <summary>
        /// The piece list is not read; only the timing of the event matters.
        /// </summary>
        public virtual void HandleOnPreAwakeAllExpandableBoardPieces(List<ExpandableBoardPiece> boardPieces)
        {
            BackgroundReyDoOut();
        }

        public void OnBackgroundReyExit()
        {
            boardReyAnimator.SetTrigger(boardEnterTrigger);
        }

        public void OnBoardReyExit()
        {
            backgroundReyAnimator.SetTrigger(backgroundEnterTrigger);
        }

        /// <summary>
        /// Maps a screen point into the middle-ground camera's world space, using its z as the
        /// distance from that camera. It then moves the board animator there, shifted by the
        /// constant offset.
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
    }
}
