/*
 * Fires an alert animator trigger each time any GoalFrame reports a completed goal. The handler is
 * subscribed before base initialization and removed on destroy.
 */
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory {
    public class AtAtReyController : AbstractIdleActorController {
        #region Properties & Serializables
        [Header("AT AT Rey controls")]
        [Space(5f)]
        public string onAlertTrigger = "Alert";

        #endregion
        #region Methods

        protected override void InitComponent() {
            GoalFrame.OnGoalCompleted += HandleOnAlert;
            base.InitComponent();
        }
        protected override void OnDestroy() {
            GoalFrame.OnGoalCompleted -= HandleOnAlert;
            base.OnDestroy();
        }

        /// <summary>
        /// To ALERT!
        /// </summary>
        /// <param name="frame"></param>
        public void HandleOnAlert(GoalFrame frame) {
            // An empty trigger name turns the alert off.
            if (!string.IsNullOrEmpty(onAlertTrigger)) {
                myAnimator.SetTrigger(onAlertTrigger);
            }
        }

        #endregion
    }
}
