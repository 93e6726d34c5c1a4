/*
 * Shows and hides the worm in an endless cycle: it waits idleDownTime, fires the show trigger,
 * waits idleUpTime, fires the hide trigger, and repeats. With the defaults, that is 3 seconds
 * hidden and 5 shown, an 8-second cycle. OnDestroy stops the cycle.
 */
using System.Collections;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    public class IdleWormController : AbstractIdleActorController {

        // Serializable
        #region Serializables Fields

        [Header("Worm Configuration")]
        public string onHide = "Down";
        public string onShow = "Up";
        public float idleUpTime = 5f;
        public float idleDownTime = 3f; 

        #endregion
        #region Runtime methods

        protected override void InitComponent() {
            base.InitComponent();
            StartCoroutine(DoShow());
        }
        protected override void OnDestroy() {
            base.OnDestroy();
            StopAllCoroutines();
        }

        // Coroutine to make the worm show n hide periodically. 
        IEnumerator DoShow() {
            yield return new WaitForSeconds(idleDownTime);
            myAnimator.SetTrigger(onShow);
            // Each coroutine starts the other just before it ends, so only one is active at a
            // time.
            StartCoroutine(DoHide());
        }
        // Coroutine to make the worm show n hide periodically. 
        IEnumerator DoHide() {
            yield return new WaitForSeconds(idleUpTime);
            myAnimator.SetTrigger(onHide);
            StartCoroutine(DoShow());
        }

        #endregion
    }
}
