/*
 * Runs the in-game pause panel. Pre-show pauses the match-3 logic, switches the audio mixer to its
 * pause snapshot, disables board touches when a BradeVan instance exists, and refreshes the sound,
 * voice-over and quality indicators; pre-hide restores the default snapshot. Continue undoes the
 * pause: it hides the panel, reverts the match-3 state machine to its previous state and
 * re-enables touches. Retry and Exit hide the panel and store a delegate in retryAction or
 * exitAction; these methods only store the delegates and never run them. Each delegate chooses
 * between a confirmation popup and a direct scene reload.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.AppManager;
using ObnoNex.Menu.Loading;
using ObnoNex.blackBoard;
using UnityEngine.Audio;
using ObnoNex.UI.PopUps;
using Core.Performance.Scalability;

namespace ObnoNex.UI.Windows
{
    public class PausePanelWindowLogic : GamePanelWindowLogic
    {
        /// <summary>
        /// Same indicator layout as the options window, one entry per platform.
        /// </summary>
        [System.Serializable]
        public class Panel 
        {
            public string panelPlatform;

            // Sonido 
            public GameObject fxOff;
            public GameObject fxOn;
            public GameObject musicOff;
            public GameObject musicOn;

            // Quality
            public GameObject qualityLow;
            public GameObject qualityMedium;
            public GameObject qualityHigh;

            // VO
            public GameObject voOff;
            public GameObject voOn;
        }

        public GameObject fxOff;
        public GameObject fxOn;
        public GameObject musicOff;
        public GameObject musicOn;

        public GameObject voOff;
        public GameObject voOn;

        /// <summary>
        /// Message placed in the quit popup's configuration arguments when the attempt costs a
        /// life. noLifeConsumedText is used otherwise, and whenever infinite lives are active.
        /// </summary>
        public string lifeConsumedText;
        public string noLifeConsumedText;

        /// <summary>
        /// GetPanel needs an "android" entry here, because every update method dereferences its
        /// result.
        /// </summary>
        public Panel[] panelsForPlatforms;
        
        string GetPlatform()
        {
            return "android";
        }

        Panel GetPanel()
        {
            var platform = GetPlatform();
            foreach (Panel panel in panelsForPlatforms)
            {
                if (panel.panelPlatform == platform)
                {
                    return panel;
                }
            }

            Debug.LogError("[OptionsWindowLogic] NOT FOUND PANEL FOR PLATFORM " + platform);
            return null;
        }

        #region protected methods
        protected void OnEnableWindow()
        {
            // This paused state is what Continue later reverts from.
            Singleton<Match3Manager>.Instance.logic.ChangeStateToGamePausedMatch3(null);
            Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToPausetSnaposhot();

            // Touches are only disabled when a BradeVan instance is valid.
            if (Singleton<BradeVan>.IsInstanceValid)
            {
                Singleton<BradeVan>.Instance.EnableTouches(false);
            }
        }

        protected void OnDisableWindow()
        {
            Singleton<MasterSoundManager>.Instance.audioMixerManager.ChangeToDefaultSnaposhot();
        }
        #endregion

        public override void Retry()
        {
            base.Retry();
            Singleton<SWGame>.Instance.UI.TogglePausePanel();

            // If a life was consumed, the player gets a confirmation popup in the retry context.
            // Otherwise the blackboard restart flag is set and the active scene reloads with the
            // current screen orientation. If SWGame is not valid, neither branch runs.
            retryAction = delegate ()
            {
                if (Singleton<SWGame>.IsInstanceValid &&
                            Singleton<SWGame>.Instance.Logic.LifeConsumed)
                {
                    var textPlace = new List<object>();
                    if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
					{
                        textPlace.Add(noLifeConsumedText);
                    }
                    else
                    {
                        // LifeConsumed was just checked true in this branch, so this picks
                        // lifeConsumedText unless the value changes in between.
                        textPlace.Add(Singleton<SWGame>.Instance.Logic.LifeConsumed ? lifeConsumedText : noLifeConsumedText);
                    }

                    // The text list becomes the popup configuration's arguments.
                    Singleton<WindowManager>.Instance.NavigateTo(WindowId.QuitLevelPopup, new WindowViewConfiguration(WindowContext.Dialog_RetryLevel, textPlace), NavigationActionPriority.ExecuteIfReady);
                }
                else if (Singleton<SWGame>.IsInstanceValid &&
                            !Singleton<SWGame>.Instance.Logic.LifeConsumed)
                {
                    Singleton<BlackBoard>.Instance.isRestart = true;
                    
                    // Reloads the current scene by name; isRestart is set before the load starts.
                    LoadingScreen.Instance.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, Screen.orientation, -1, true);
                }
            };
        }

		public void HowToPlay()
		{
			Singleton<WindowManager>.Instance.NavigateTo(WindowId.HowToPlayPopup, null, NavigationActionPriority.ExecuteIfReady);
		}

		public override void Exit()
		{
			base.Exit();
			Singleton<SWGame>.Instance.UI.TogglePausePanel();

			// Unlike retry, exit always goes through the confirmation popup, in the quit context,
			// and reads SWGame without a validity check.
			exitAction = delegate
			{
				var textPlace = new List<object>();

                if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
                {
                    textPlace.Add(noLifeConsumedText);
                }
                else
                {
                    textPlace.Add(Singleton<SWGame>.Instance.Logic.LifeConsumed ? lifeConsumedText : noLifeConsumedText);
                }

				Singleton<WindowManager>.Instance.NavigateTo(WindowId.QuitLevelPopup, new WindowViewConfiguration(WindowContext.Dialog_QuitLevel, textPlace), NavigationActionPriority.ExecuteIfReady);
			};
		}

        public void Continue()
        { 
            // While isLoading is set the panel is not toggled, but the state machine and touches
            // are still restored.
            if (!isLoading)
            {
                Singleton<SWGame>.Instance.UI.TogglePausePanel();
            }
            
            if (Singleton<Match3Manager>.Instance.logic != null)
			{
                // Undoes the paused state entered in OnEnableWindow, assuming no other state
                // change happened while paused.
                Singleton<Match3Manager>.Instance.logic.fsm.RevertToPreviousState();
			}

            if (Singleton<BradeVan>.IsInstanceValid)
            {
                Singleton<BradeVan>.Instance.EnableTouches(true);
            }
        }

        public void OpenAboutPopup()
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.AboutPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public void ToogleVO()
        {
            // Toggles first, then reads the stored state back to drive the indicator.
            Singleton<DordaTo>.Instance.c3POAudiosManager.SetVOMuted(!Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted());
            bool isVoMuted = Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted();
            UpdateVOUI(!isVoMuted);
        }

        public void ToggleMusic()
        {
            Singleton<MasterSoundManager>.Instance.SetMusicMute(!Singleton<MasterSoundManager>.Instance.IsMusicMute());
            bool isMusicOn = !Singleton<MasterSoundManager>.Instance.IsMusicMute();
            UpdateMusicUI(isMusicOn);
        }

        public void ToggleFX()
        {
            Singleton<MasterSoundManager>.Instance.SetSFXMute(!Singleton<MasterSoundManager>.Instance.IsSFXMute());
            bool isFxOn = !Singleton<MasterSoundManager>.Instance.IsSFXMute();
            UpdateFxUI(isFxOn);
        }

        public void ToggleQuality()
        {
            QualityConfig.DeviceLevel newLevel = QualityConfig.DeviceLevel.Low;
            // Cycles Low to Medium to High and back to Low; any other stored level restarts at
            // Low.
            switch(QualityConfig.CustomDeviceLevel)
            {
                case QualityConfig.DeviceLevel.Low:
                    {
                        newLevel = QualityConfig.DeviceLevel.Medium;
                    }
                    break;
                case QualityConfig.DeviceLevel.Medium:
                    {
                        newLevel = QualityConfig.DeviceLevel.High;
                    }
                    break;
                case QualityConfig.DeviceLevel.High:
                    {
                        newLevel = QualityConfig.DeviceLevel.Low;
                    }
                    break;
                default:
                    {
                        newLevel = QualityConfig.DeviceLevel.Low;
                    }
                    break;
            }

            QualityConfig.CustomDeviceLevel = newLevel;
            UpdateQuality();
        }

        private void UpdateUI()
        {
            UpdateFxUI(!Singleton<MasterSoundManager>.Instance.IsSFXMute());
            UpdateMusicUI(!Singleton<MasterSoundManager>.Instance.IsMusicMute());
            UpdateVOUI(!Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted());
            UpdateQuality();
        }

        private void UpdateFxUI(bool fxIsOn)
        {
            GetPanel().fxOff.SetActive(!fxIsOn);
            GetPanel().fxOn.SetActive(fxIsOn);
        }

        private void UpdateMusicUI(bool MusicIsOn)
        {
            GetPanel().musicOff.SetActive(!MusicIsOn);
            GetPanel().musicOn.SetActive(MusicIsOn);
        }

        private void UpdateQuality()
        {
            // Activates only the indicator that matches the current level; for any other level all
            // three stay hidden.
            GetPanel().qualityLow.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.Low);
            GetPanel().qualityMedium.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.Medium);
            GetPanel().qualityHigh.SetActive(QualityConfig.CustomDeviceLevel == QualityConfig.DeviceLevel.High);
        }

        private void UpdateVOUI(bool voIsOn)
        {
            GetPanel().voOff.SetActive(!voIsOn);
            GetPanel().voOn.SetActive(voIsOn);
        }

        #region RenneZoWindowLogic
        protected override void WindowPreShow(Window window, bool forward)
        {
            // Pauses the game and switches the snapshot before the indicators refresh and before
            // the base pre-show. OnDisableWindow in pre-hide restores only the snapshot; the state
            // machine and touches are restored by Continue.
            OnEnableWindow();
            UpdateUI();
            base.WindowPreShow(window, forward);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            OnDisableWindow();

            base.WindowPreHide(window, forward);
        }
        #endregion
    }
}
