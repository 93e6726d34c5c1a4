/*
 * Runs the home screen window. On Awake it switches the music to musicAudioEvent. Once DordaTo is
 * ready, it swaps the logo for a language-specific sprite. If DordaTo is not ready yet, it
 * subscribes to OnDordaToReady and starts its init. OnDestroy undoes that subscription and stops
 * the music. The buttons go back, open the options pop-up or the login window, load the
 * "2_DroidBay" scene, or wipe local data and quit.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
	public class HomeMainWindow : RenneZoWindowLogic
	{
		public GameObject facebookButton;
		public Image spriteLogo;
		private bool isDordaToRegistered = false;
		private const string LOGO_NAME_PREFIX = "SWPD_Logo_";

		public string musicAudioEvent = "MusicSplash";
		
		public static event Action OnPlayButton;

		private void Awake()
		{
			AudioEventsBroadcaster.SendMusicEvent(musicAudioEvent, MasterSoundManager.EventOption.SWITCH);
			if (Singleton<DordaTo>.IsInstanceValid == true && DordaTo.isReady == true) 
			{
				InitComponent ();
			}
			else 
			{
				// This flag lets OnDestroy unsubscribe only when the handler was actually added.
				isDordaToRegistered = true;
				DordaTo.OnDordaToReady += HandleOnDordaToReady;
				// Init is started after subscribing, so a ready event raised during InitDordaTo
				// is not missed.
				Singleton<DordaTo>.Instance.InitDordaTo ();
			}
		}

		void HandleOnDordaToReady ()
		{
			InitComponent ();
		}

		private void InitComponent()
		{
			// English keeps the default logo. Any other language X loads the Resources sprite
			// "SWPD_Logo_X", and the default stays if no such sprite exists.
			if (Singleton<DordaTo>.Instance.localization.systemLanguage != Localization.ForceLanguagesEnum.English.ToString())
			{
				Sprite logo = Resources.Load<Sprite>(LOGO_NAME_PREFIX + Singleton<DordaTo>.Instance.localization.systemLanguage);
				if (logo != null)
				{
					spriteLogo.sprite = logo;
				}
			}
		}
		
		private void OnDestroy()
		{
			if(isDordaToRegistered == true)
			{
				DordaTo.OnDordaToReady -= HandleOnDordaToReady;
			}
			AudioEventsBroadcaster.SendMusicEvent(musicAudioEvent, MasterSoundManager.EventOption.STOP);
		}

		public void BackButton()
		{
			Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);
		}

		public void PlayButton()
		{
			// The scene load is started before OnPlayButton listeners run.
			Menu.Loading.LoadingScreen.Instance.LoadScene("2_DroidBay", ScreenOrientation.Portrait, -1, true);
			
			if (OnPlayButton != null)
			{
				OnPlayButton();
			}
		}

		/// <summary>
		/// Resets the progress of the user and quit the game.
		/// </summary>
		public void ResetAndShutDown()
		{
			// Order: files under the persistent data path go first. Then the cache and PlayerPrefs
			// are cleared, and PlayerPrefs is saved so the deletion is written. The memory card
			// data is reset last, before quitting.
			if (System.IO.Directory.Exists(Application.persistentDataPath) == true)
			{
				System.IO.Directory.Delete(Application.persistentDataPath, true);
			}

			Caching.CleanCache();

			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			Singleton<DordaTo>.Instance.memoryCard.ResetData();
			Application.Quit();
		}

		public void FacebookButton()
		{
			Singleton<WindowManager>.Instance.NavigateTo(WindowId.FacebookLogin, null, NavigationActionPriority.ExecuteIfReady);
		}

		public void OptionsButton()
		{
			// The options pop-up gets an Android UI context and an empty parameter list.
			WindowViewConfiguration configuration = new WindowViewConfiguration(WindowContext.UI_Android, new List<object>());

			Singleton<WindowManager>.Instance.NavigateTo(
				WindowId.OptionsPopup, configuration,
				NavigationActionPriority.ExecuteIfReady);
		}

		public void CyteraButton()
		{

		}

		public void OnEnable()
		{

		}

		protected override void WindowPreShow(Window window, bool forward)
		{
		}

		protected override void WindowOnForeground(Window window)
		{
		}
	}
}
