/*
 * Plays the dynamic board reduction as a worm bite: each reduction step waits biteTime, and each
 * started action also launches the jaw animation toward the row being eaten. The animation only
 * runs with exactly one BottomToTop reduction. With any other setup it logs an error, but the base
 * reduction still runs because base.StartAction has already been called.
 */
namespace ObnoNex.Game.Match3Engine.LevelControllers
{
    using UnityEngine;
    using System.Collections.Generic;
    using Abstract;
    using DG.Tweening;
    using ElmeNex.Core.Utils;

    [RequireComponent(typeof(AsteroidWormAnimationsController))]
    public class AsteroidWormDestroyerController : DynamicBoardController
    {
        #region Variables
        [Space(5)]
        [Header("AsteroidWormDestroyerController properties")]
        public float biteTime = 0.4f;

        private List<List<Match3BoardPiece>> boardPiecesToDeactivate;
        
        private AsteroidWormAnimationsController animationsController;
        #endregion //Variables

        #region Unity/MonoBehaviour Methods
        protected override void Reset()
        {
            base.Reset();
        }

        protected override void OnDisable()
        {
            base.OnDisable();
            StopAllCoroutines();
        }
        #endregion //Unity/MonoBehaviour Methods

        #region Methods
        protected override void StartAction(int actionsToLaunch)
        {
            base.StartAction(actionsToLaunch);
            if (reductions.Count == 1 && reductions[0].reduction == ReduceKind.BottomToTop)
            {
                animationsController.LaunchBite(GetTargetBoardPiecePosition(), actionsQueued, biteTime);
            }
            else
            {
                Debug.LogError("The AsteroidWormAnimationsController and the AsteroidWormDestroyerController don't work with this setup. One and only one BotToTop destruction is the working setup");
            }
        }

        /// <summary>
        /// reduceDuration and the animation controller are set after the base setup, and both must
        /// be in place before the first new move starts an action.
        /// </summary>
        public override void InitComponent()
        {
            base.InitComponent();
            this.reduceDuration = biteTime;
            animationsController = GetComponent<AsteroidWormAnimationsController>();
        }

        /// <summary>
        /// Looks at row numRows − actionsQueued, so with 9 rows and one action it checks row 8. It
        /// returns the position of the first non-null piece from left to right, or the zero vector
        /// if the row is empty. The row is still present here because removal waits inside the base
        /// coroutine.
        /// </summary>
        private Vector3 GetTargetBoardPiecePosition()
        {
            BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
            Vector3 targetPos = Vector3.zero;
            for (int j = 0; j < boardData.numColumns; j++)
            {
                if(boardData[(boardData.numRows) - this.actionsQueued, j] != null)
                {
                    targetPos = boardData[(boardData.numRows) - this.actionsQueued, j].transform.position;
                    break;
                }
            }
            return targetPos;
        }
        #endregion //Methods
    }
}
