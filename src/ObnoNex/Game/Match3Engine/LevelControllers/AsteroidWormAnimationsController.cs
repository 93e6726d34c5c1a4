/*
 * Animates the worm's jaw for the board-eating effect. Awake listens for the scene to hand over
 * the bottom jaw object. Start, once the manager exists, listens for the lose check, which
 * switches on the Animator two levels above the jaw, and both handlers need botJaw set first.
 * LaunchBite slides the jaw's parent upward over a duration, by one board row spacing per queued
 * action, and stops early once a tooth point reaches the screen height of the target tile.
 */
namespace ObnoNex.Game.Match3Engine.LevelControllers
{
    using UnityEngine;
    using System.Collections;
    using ElmeNex.Core.Utils;

    public class AsteroidWormAnimationsController : MonoBehaviour
    {
        #region Variables
        [Space(5)]
        [Header("AsteroidWormAnimationsController properties")]
        public float delayTimeForLosePanel = 1.6f;
        
        private Transform botJaw;
        private int currentBites = 0;
        private TurnActionController turnActionController;
        #endregion //Variables

        #region Unity/MonoBehaviour Methods
        private void Reset()
        {

        }
        private void Awake()
        {
            WorldRepresentation.Layout.AssetToBePickedUpByController.OnSendAssetForController += HandleOnSendAssetForController;
        }

        private void Start()
        {
            Singleton<Match3Manager>.Instance.LoseCondition.OnLoseChecked += HandleOnLoseChecked;
        }

        /// <summary>
        /// The LoseCondition unsubscription is guarded because the manager or its lose condition
        /// may already be gone during teardown.
        /// </summary>
        private void OnDestroy()
        {
            WorldRepresentation.Layout.AssetToBePickedUpByController.OnSendAssetForController -= HandleOnSendAssetForController;
            if ( Singleton<Match3Manager>.IsInstanceValid == true && Singleton<Match3Manager>.Instance.LoseCondition != null )
            {
                Singleton<Match3Manager>.Instance.LoseCondition.OnLoseChecked -= HandleOnLoseChecked;
            }
            StopAllCoroutines();
        }
        #endregion //Unity/MonoBehaviour Methods

        #region Event Handlers
        private void HandleOnSendAssetForController(GameObject bottomJaw)
        {
            botJaw = bottomJaw.transform;
        }

        private void HandleOnLoseChecked()
        {
            botJaw.parent.parent.GetComponent<Animator>().enabled = true;
        }
        #endregion //Event Handlers

        #region Methods
        public void LaunchBite(Vector3 targetPos, int actionsQueued, float animDuration)
        {
            StartCoroutine(RotateLowerJawToSimulateBite(targetPos, actionsQueued, animDuration));
        }

        /// <summary>
        /// Row spacing comes from board cells [0,0] and [1,0]: they are projected to the screen by
        /// the game camera, then cast back onto a plane through the middle-ground camera, so the
        /// spacing matches how the board looks from the jaw's view. With a spacing of 0.5 and two
        /// queued actions, finalPos is 0.5 × 2 = 1 above the start.
        /// </summary>
        private IEnumerator RotateLowerJawToSimulateBite(Vector3 targetPos, int actionsQueued, float duration)
        {
            Vector3 screenOriginPosition = Vector3.zero;

            Transform pivot = botJaw.parent;
            Transform toothPoint = botJaw.parent.GetChild(1);
            float lerpTime = 0;
            float lerpBy = 0;
            Vector3 tileToDiePos = targetPos;
            // Raised by half a tile's vertical spacing, so the tooth stops at the upper part of
            // the target tile instead of its centre.
            tileToDiePos = new Vector3(tileToDiePos.x, tileToDiePos.y + Match3BoardRenderer.halfVertTileDistance, tileToDiePos.z);
            screenOriginPosition = Singleton<Match3Manager>.Instance.gameCamera.WorldToScreenPoint(tileToDiePos);


            Vector3 boardPiece1 = Singleton<Match3Manager>.Instance.boardData[0, 0].transform.position;
            Vector3 boardPiece2 = Singleton<Match3Manager>.Instance.boardData[1, 0].transform.position;
            boardPiece1 = Singleton<Match3Manager>.Instance.gameCamera.WorldToScreenPoint(boardPiece1);
            boardPiece2 = Singleton<Match3Manager>.Instance.gameCamera.WorldToScreenPoint(boardPiece2);

            float distZ = Vector3.Distance(Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.worldMiddleGroundCamera.transform.position, pivot.position);
            boardPiece1 = GetWorldPositionOnPlane(boardPiece1, distZ);
            boardPiece2 = GetWorldPositionOnPlane(boardPiece2, distZ);
            float dist = Vector3.Distance(boardPiece1, boardPiece2);
            float initialPos = pivot.localPosition.y;
            float finalPos = pivot.localPosition.y + (dist * actionsQueued);
            // The position is applied with the fraction from the previous frame, so the first
            // frame leaves the jaw at initialPos. The loop ends when the tooth reaches the target
            // height or when the fraction reaches 1.
            while (true)
            {
                pivot.localPosition = new Vector3(pivot.localPosition.x, Mathf.Lerp(initialPos, finalPos, lerpBy), pivot.localPosition.z);
                lerpTime += Time.deltaTime;
                lerpBy = (lerpTime / duration);
                Vector3 toothPointScreenPoint = Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(toothPoint.position);
                if (toothPointScreenPoint.y >= screenOriginPosition.y)
                {
                    break;
                }
                if(lerpBy >= 1)
                {
                    break;
                }
                yield return null;
            }
        }
        /// <summary>
        /// Returns where a ray from the middle-ground camera through the screen point meets the
        /// plane whose z equals the given value.
        /// </summary>
        private Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z)
        {
            Ray ray = Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.worldMiddleGroundCamera.ScreenPointToRay(screenPosition);
            Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
            float distance;
            xy.Raycast(ray, out distance);
            return ray.GetPoint(distance);
        }
        #endregion //Methods
    }

}
