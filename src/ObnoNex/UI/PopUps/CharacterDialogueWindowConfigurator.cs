/*
 * Configures the dialogue popup shown when a mission is activated. It takes MissionActivationInfo
 * from the first parameter, sets the message, asks the popup's CharacterDialoguePopupWindowLogic
 * to load the character, and plays the activation voice line. It also listens to the static
 * RenneZoWindowLogic.OnExit to react when this popup closes. QuitBackground and the hologram
 * triggers are called from outside, the former by the dialogue logic's delayed exit.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.Missions.Data;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class CharacterDialogueWindowConfigurator : WindowViewConfigurator
    {
        public Text messageText;
        public Animator backgroundAnimator;
        public Animator[] hologramProgress;

        /// <summary>
        /// The popup id and voice key captured in ConfigureUI, used by OnWindowExit to match and
        /// replay.
        /// </summary>
        private WindowId exitWindowId;
        private string exitVoFx;

        protected override void DynamicConfigure(WindowViewConfiguration conf)
        {
            base.DynamicConfigure(conf);
            ConfigureUI(conf);
        }

        public void ConfigureUI(WindowViewConfiguration conf)
        {
            // With missing or wrong-typed parameters nothing is configured, the character is not
            // loaded and no exit handler is registered.
            if (conf == null || conf.parameters == null || conf.parameters.Count == 0)
            {
                return;
            }

            MissionActivationInfo info = conf.parameters[0] as MissionActivationInfo;

            if (info == null)
            {
                return;
            }

            string message = info.activationText;
            string bundle = info.activationCharacterPrefabBundle;
            string prefab = info.activationCharacterPrefabName;
            string voFx = info.activationAudioVO;

            // Expects the current popup's logic to be a CharacterDialoguePopupWindowLogic.
            WindowId myId = Singleton<WindowManager>.Instance.CurrentPopup.WindowId;
            (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as CharacterDialoguePopupWindowLogic).InstantiateCharacter(bundle, prefab);

            // Replays the voice line on exit. The handler is registered once per configurator and
            // removes itself after its popup closes.
            exitWindowId = myId;
            exitVoFx = voFx;
            // Removing the handler before adding it keeps a single subscription, even when
            // ConfigureUI runs more than once.
            RenneZoWindowLogic.OnExit -= OnWindowExit;
            RenneZoWindowLogic.OnExit += OnWindowExit;

            messageText.text = message;

            if (string.IsNullOrEmpty(voFx) == false)
            {
                // An empty voice key skips playback here, but OnWindowExit still passes the stored
                // key on exit.
                Singleton<DordaTo>.Instance.c3POAudiosManager.PlayVO(voFx, 0.5f);
            }

            
        }

        private void OnWindowExit(WindowId id)
        {
            // OnExit is static and fires for every window, so only the id captured in ConfigureUI
            // is acted on.
            if (id.Equals(exitWindowId))
            {
                RenneZoWindowLogic.OnExit -= OnWindowExit;
                Singleton<DordaTo>.Instance.c3POAudiosManager.PlayVO(exitVoFx, 0);
            }
        }

        public void QuitBackground()
        {
            backgroundAnimator.SetTrigger("Exit");
        }

        public void SetHologramProgressOpen()
        {
            if (hologramProgress == null)
            {
                return;
            }

            // Null entries in the array are skipped so the remaining animators still get the
            // trigger.
            foreach (Animator animator in hologramProgress)
            {
                if (animator == null)
                {
                    continue;
                }

                animator.SetTrigger("Open");
            }
        }

        public void SetHologramProgressClose()
        {
            if (hologramProgress == null)
            {
                return;
            }

            foreach (Animator animator in hologramProgress)
            {
                if (animator == null)
                {
                    continue;
                }

                animator.SetTrigger("Close");
            }
        }
    }
}
