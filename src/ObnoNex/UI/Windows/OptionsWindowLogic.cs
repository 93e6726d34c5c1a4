/*
 * Runs the options window: mute toggles for sound effects, music and voice-over, a three-step
 * graphics quality cycle, and links to the how-to-play and about popups. Each toggle changes its
 * setting through the owning manager and then refreshes the on/off indicator objects of the Panel
 * for the current platform. Before the window shows, UpdateUI syncs every indicator with the
 * stored settings, so changes made elsewhere are reflected.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.AppManager;
using ObnoNex.Menu.Loading;
using ObnoNex.blackBoard;
using UnityEngine.Audio;
using ObnoNex.DroidBay;
using System;

using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
    public class OptionsWindowLogic : RenneZoWindowLogic
    {
        /// <summary>
        /// Indicator objects for one platform layout: each setting has an off and an on object
        /// (three for quality), and the update methods activate just one of them.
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

        /// <summary>
        /// Searched by GetPanel. It must hold an entry whose panelPlatform is "android", because
        /// every update method dereferences the result without a null check.
        /// </summary>
        public Panel[] panelsForPlatforms;
        
        /// <summary>
        /// Fixed to "android", so GetPanel always looks up that entry.
        /// </summary>
        string GetPlatform()
        {
            return "android";
        }

        Panel GetPanel()
        {
            var platform = GetPlatform();
            // Returns the first matching entry, so later duplicates are ignored.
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

        public void HowToPlay()
		{
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.HowToPlayPopup, null, NavigationActionPriority.ExecuteIfReady);
		}

        public void OpenAboutPopup()
        {
            Singleton<WindowManager>.Instance.NavigateTo(WindowId.AboutPopup, null, NavigationActionPriority.ExecuteIfReady);
        }

        public void ToogleVO()
        {
            bool isVoMuted = Singleton<DordaTo>.Instance.c3POAudiosManager.IsVOMuted();
            Singleton<DordaTo>.Instance.c3POAudiosManager.SetVOMuted(!isVoMuted);
            // isVoMuted is read before the toggle, and afterwards VO is on exactly when it was
            // muted before, so the old value works as the new on state. For example, muted true
            // becomes unmuted, and the on indicator shows.
            UpdateVOUI(isVoMuted);
        }

        public void ToggleMusic()
        {
            // Reads the state back after writing it rather than reusing the negated value.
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

        private void UpdateVOUI(bool voIsOn)
        {
            GetPanel().voOff.SetActive(!voIsOn);
            GetPanel().voOn.SetActive(voIsOn);
        }

        public void ToggleQuality()
        {
            Core.Performance.Scalability.QualityConfig.DeviceLevel newLevel = Core.Performance.Scalability.QualityConfig.DeviceLevel.Low;
            // Cycles Low to Medium to High and back to Low; any other stored level restarts at
            // Low.
            switch (Core.Performance.Scalability.QualityConfig.CustomDeviceLevel)
            {
                case Core.Performance.Scalability.QualityConfig.DeviceLevel.Low:
                    {
                        newLevel = Core.Performance.Scalability.QualityConfig.DeviceLevel.Medium;
                    }
                    break;
                case Core.Performance.Scalability.QualityConfig.DeviceLevel.Medium:
                    {
                        newLevel = Core.Performance.Scalability.QualityConfig.DeviceLevel.High;
                    }
                    break;
                case Core.Performance.Scalability.QualityConfig.DeviceLevel.High:
                    {
                        newLevel = Core.Performance.Scalability.QualityConfig.DeviceLevel.Low;
                    }
                    break;
                default:
                    {
                        newLevel = Core.Performance.Scalability.QualityConfig.DeviceLevel.Low;
                    }
                    break;
            }

            // The new level is stored before the indicators refresh, because UpdateQuality reads
            // it back.
            Core.Performance.Scalability.QualityConfig.CustomDeviceLevel = newLevel;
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
            GetPanel().qualityLow.SetActive(Core.Performance.Scalability.QualityConfig.CustomDeviceLevel == Core.Performance.Scalability.QualityConfig.DeviceLevel.Low);
            GetPanel().qualityMedium.SetActive(Core.Performance.Scalability.QualityConfig.CustomDeviceLevel == Core.Performance.Scalability.QualityConfig.DeviceLevel.Medium);
            GetPanel().qualityHigh.SetActive(Core.Performance.Scalability.QualityConfig.CustomDeviceLevel == Core.Performance.Scalability.QualityConfig.DeviceLevel.High);
        }


        #region RenneZoWindowLogic
        protected override void WindowPreShow(Window window, bool forward)
        {
            // Indicators are synced before the base pre-show handling runs.
            UpdateUI();

            base.WindowPreShow(window, forward);
        }

        protected override void WindowPreHide(Window window, bool forward)
        {
            base.WindowPreHide(window, forward);
        }
        #endregion
    }
}
