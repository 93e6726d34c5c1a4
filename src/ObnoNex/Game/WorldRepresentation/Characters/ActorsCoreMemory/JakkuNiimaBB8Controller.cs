/*
 * Drives a droid actor that swaps between back and front poses on a fixed timer and can slide
 * itself along a set direction. InitComponent normalizes direction and starts a loop that fires
 * the GoBack or GoFront trigger every ten seconds. StartGoBack and StartGoFront each run DoGo,
 * which moves the transform for the length of a clip, shaped by the speed curve. Winning stops the
 * alternating loop, and OnDestroy stops every coroutine.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class JakkuNiimaBB8Controller : AbstractIdleActorController
    {
        [Space(5)]
        [Header("Normalized speed curve")]
        public AnimationCurve speed;
        public AnimationClip goBackAnim;
        public AnimationClip goFrontAnim;
        public Vector3 direction;
        /// <summary>
        /// Tracks which trigger the timer loop fires next; starting true makes the first one
        /// GoBack.
        /// </summary>
        bool isFront = true;
        public float maxSpeed = 0.1f;
        /// <summary>
        /// Elapsed time shared by every running DoGo, so starting a second move while one is
        /// running resets the timer for both.
        /// </summary>
        float currentTime;
        private Coroutine backAndFront;

        protected override void InitComponent()
        {
            base.InitComponent();
            // Normalized so that the size of each step comes from the curve and maxSpeed alone.
            direction = direction.normalized;
            backAndFront = StartCoroutine(GoBackAndFront());
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
        }

        private void SendSpecificTileToUI_OnSpecificTileReachedUI(SendSpecificTileToUI arg1, AbstractTile arg2)
        {
            if (Singleton<SWGame>.Instance.UI.goalFrames[0].GetComponent<SendSpecificTileToUI>() == arg1)
            {
                DoLookAtCameraHappy();
            }
        }

        public override void Handle_OnWinGame()
        {
            base.Handle_OnWinGame();
            StopCoroutine(backAndFront);
        }

        private void DoLookAtCameraHappy()
        {
            myAnimator.SetTrigger("Happy");
        }

        IEnumerator GoBackAndFront()
        {
            while (true)
            {
                yield return new WaitForSeconds(10);
                if (isFront)
                {
                    myAnimator.SetTrigger("GoBack");
                }
                else
                {
                    myAnimator.SetTrigger("GoFront");
                }
                isFront = !isFront;
            }
        }

        public void StartGoBack()
        {
            StartCoroutine(DoGo(goBackAnim, false));
        }

        public void StartGoFront()
        {
            StartCoroutine(DoGo(goFrontAnim, true));
        }

        protected void StartGoFront(System.Action callBack)
        {
            StartCoroutine(DoGo(goFrontAnim, true, callBack));
        }

        IEnumerator DoGo(AnimationClip _anim, bool positiveMotion, System.Action _callBack = null)
        {
            currentTime = 0f;
            while (currentTime < _anim.length)
            {
                // Displacement is applied per frame and is not scaled by deltaTime. With a curve
                // value of 1 and maxSpeed 0.1, the actor moves 0.1 units each frame, backwards
                // when positiveMotion is false.
                transform.position = transform.position + direction * speed.Evaluate(currentTime / _anim.length) * maxSpeed * (positiveMotion ? 1 : -1);
                currentTime += Time.deltaTime;
                yield return null;
            }
            // The callback runs once, after the clip length has elapsed.
            if (_callBack != null)
            {
                _callBack();
            }
        }
    }
}
