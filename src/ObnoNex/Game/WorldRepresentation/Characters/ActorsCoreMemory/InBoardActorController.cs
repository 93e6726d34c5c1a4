/*
 * Plays an expand animation on this actor when the board extender announces that it is about to
 * awake its expandable board pieces. The handler is added in InitComponent and removed in
 * OnDestroy.
 */
using ObnoNex.Game.WorldRepresentation.Characters;
using System.Collections.Generic;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class InBoardActorController : AbstractIdleActorController
    {
        [Header("InBoard Configuration")]
        public string onExpand = "Expand";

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

        public virtual void HandleOnPreAwakeAllExpandableBoardPieces(List<ExpandableBoardPiece> boardPieces)
        {
            // Calls the base Unsubscribe before firing the trigger; the piece list is not read.
            Unsubscribe();
            myAnimator.SetTrigger(onExpand);
        }
    }
}
