/*
 * Animates a ship actor and its tarp through an unveil and a take-off. Destroying an irregular
 * cage panel fires the Match triggers on both animators and sends the unveil audio event. The
 * custom win event fires the fly triggers, sets the glow looper to full power and sends the
 * take-off audio event. ExitFalconAnimation hands off to RenneZoUtils to go from the game to the
 * droid bay.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory
{
    public class MilleniumFalconNiimaActorController : AbstractIdleActorController
    {
        public Animator tarpAnimator;
        public GlowLooper glowLooper;

        public string unveilAudioEvent = "MilleniumFalconUnveil";

        public string flyAudioEvent = "MilleniumFalconTakeOff";

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor; it fills
        /// glowLooper from the same GameObject.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();
            glowLooper = GetComponent<GlowLooper>();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            IrregularCagePanel.OnIrregularCagePanelDestroyed -= HandleOnIrregularCagePanelDestroyed;
            WinPanelWindowLogic.OnWinCustom -= HandleOnWin;
        }

        protected override void InitComponent()
        {
            base.InitComponent();
            WinPanelWindowLogic.OnWinCustom += HandleOnWin;
            IrregularCagePanel.OnIrregularCagePanelDestroyed += HandleOnIrregularCagePanelDestroyed;
            // glowLooper must be assigned by this point; HandleOnWin also relies on it.
            glowLooper.InitComponent();
        }

        private void HandleOnIrregularCagePanelDestroyed(IrregularCagePanel panel)
        {
            myAnimator.SetTrigger("Match");
            tarpAnimator.SetTrigger("Match");
            AudioEventsBroadcaster.SendAudioEvent(unveilAudioEvent);
        }

        void HandleOnWin()
        {
            myAnimator.SetTrigger("Fly");
            tarpAnimator.SetTrigger("FlyAway");
            glowLooper.FullPower();
            AudioEventsBroadcaster.SendAudioEvent(flyAudioEvent);
        }

        public void ExitFalconAnimation()
        {
            Singleton<RenneZoUtils>.Instance.GoToDroidBayFromGame();
        }
    }
}
