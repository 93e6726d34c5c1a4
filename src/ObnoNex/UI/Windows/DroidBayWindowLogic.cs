using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.Maps;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
	/// <summary>
	/// Hub screen logic: routes button presses to popups, steps through memories and tracks the
	/// missions popup so it opens and closes once.
	/// </summary>
	public class DroidBayWindowLogic : RenneZoWindowLogic
	{
		#region Delegates

		/// <summary>
		/// Raised with the memory name after a non-locked memory starts loading its planet.
		/// </summary>
		public static event Action<string> OnSelectMap = null;
		public static event Action OnOpenMissionsPanel = null;

		#endregion Delegates

		#region Inspector

		/// <summary>
		/// Delay in seconds before a delayed missions popup opens.
		/// </summary>
		[SerializeField]
		private float timeToOpenMissionPopup = .5f;

		#endregion Inspector

		#region Public Properties

		public bool ShowingMissionsPopup
		{
			get { return this.showingMissionsPopup; }
		}

		#endregion Public Properties

		#region Private Fields

		/// <summary>
		/// Set before the popup actually opens, so a second request during the delay or the open
		/// animation is ignored.
		/// </summary>
		private bool showingMissionsPopup = false;
		/// <summary>
		/// Kept until the exit animation ends, since the close handler runs later than
		/// CloseMissionsPopup returns.
		/// </summary>
		private bool _hideMissionsButtonAfterClose = false;
		/// <summary>
		/// Handle of the pending delayed open, if any.
		/// </summary>
		private Coroutine _showMissionPopupDelayedCoroutine = null;

		#endregion Private Fields

		#region Private Methods

		#region MonoBehaviour

		/// <summary>
		/// Static events outlive this instance; handlers left subscribed would hold onto a
		/// destroyed window.
		/// </summary>
		private void OnDestroy()
		{
			OnExitAnimationEnded -= this.HandleOnExitAnimationEnded_MissionsPopup;
			OnEnter -= this.HandleOnEnter_MissionsPopup;
		}

		#endregion MonoBehaviour

		#region Buttons

		public void ShopButton()
		{
			this.CloseMissionsPopup();
			// The input lock is added here, before the store popup shows, so input stays blocked
			// while the store checks the connection.
			InputManager.Instance.AddLockContext(InputManagerLockContext.CheckingInternet);
			DordaTo.Instance.paymentsManager.ShowMainStorePopUp();
		}

		public void MemoryShardsButton()
		{
			this.CloseMissionsPopup();
			WindowManager.Instance.NavigateTo(WindowId.MemoryLockedPopup, new WindowViewConfiguration(new List<object>()), NavigationActionPriority.ExecuteWhenReady);
		}

		public void MoreLivesButton()
		{
			this.CloseMissionsPopup();
			DordaTo.Instance.paymentsManager.ShowVirtualStore("MoreLives");
		}

		public void CyteraProductsButton()
		{
		}

		public void MessagesButton()
		{
			WindowManager.Instance.NavigateTo(WindowId.MessagesPopup, null, NavigationActionPriority.ExecuteIfReady);
		}

		public void OpenOptionsWindow()
		{
			this.CloseMissionsPopup();
			WindowManager.Instance.NavigateTo(WindowId.OptionsPopup, new WindowViewConfiguration(WindowContext.UI_Android, new List<object>()), NavigationActionPriority.ExecuteWhenReady);
		}

		public void OpenLiveEventWindow()
		{
			WindowManager.Instance.NavigateTo(WindowId.LiveEventPopup, null, NavigationActionPriority.ExecuteIfReady);
		}

		public void OpenAlbumWindow()
		{
			WindowManager.Instance.NavigateTo(WindowId.AlbumPopup, null, NavigationActionPriority.ExecuteIfReady);
		}

		public void OpenDroidInfoPopup()
		{
			// Locked memories do nothing, so neither loading nor OnSelectMap happens for them.
			if (!DroidBayFSM.Instance.CurrentMemoryData.Locked)
			{
				DroidBayFSM.Instance.StartLoadingPlanet(
					DroidBayFSM.Instance.CurrentMemoryData.memoryName,
					true, true);

				if (OnSelectMap != null)
				{
					OnSelectMap(DroidBayFSM.Instance.CurrentMemoryData.memoryName);
				}
			}
		}

		public void LeftButton()
		{
			DroidBayFSM.Instance.SelectPreviousMemory();
			(this.Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
		}

		public void RightButton()
		{
			DroidBayFSM.Instance.SelectNextMemory();
			(this.Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
		}

		/// <summary>
		/// Back from a planet unloads it; back from the bay loads the main scene; without a valid
		/// bay FSM the bay scene is reloaded.
		/// </summary>
		public void BackButton()
		{
			if (DroidBayFSM.IsInstanceValid)
			{
				if (DroidBayFSM.Instance.IsFsmInPlanetState())
				{
					AudioEventsBroadcaster.SendMusicEvent("Music", MasterSoundManager.EventOption.STOP);
					DroidBayFSM.Instance.UnloadCurrentPlanet();
				}
				else if (DroidBayFSM.Instance.IsFsmInDroidBayState())
				{
					AudioEventsBroadcaster.SendAudioEvent(
						DroidBayFSM.Instance.ambienceAudioEvent,
						MasterSoundManager.EventOption.STOP);
					Menu.Loading.LoadingScreen.Instance.LoadScene("1_Main", ScreenOrientation.Portrait, -1, true);
				}
			}
			else
			{
				Menu.Loading.LoadingScreen.Instance.LoadScene("2_DroidBay", ScreenOrientation.Portrait, -1, true);
			}
		}

		#endregion


		#region WindowsEvents

		protected override void WindowPreShow(Window window, bool forward)
		{
			// Skipped when returning from a game.
			if (!BlackBoard.Instance.cameFromGame)
			{
				//Update momory sprite because when close a message this updates too
				(this.Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
			}

			base.WindowPreShow(window, forward);
		}

		protected override void WindowOnForeground(Window window)
		{
			(this.Window.WindowViewConfigurator as DroidBayWindow).UpdateUI();
			(this.Window.WindowViewConfigurator as DroidBayWindow).ShowArrows();
			base.WindowOnForeground(window);
		}

		protected override void WindowOnBackground(Window window)
		{
			(this.Window.WindowViewConfigurator as DroidBayWindow).HideArrows();
			base.WindowOnBackground(window);
		}

		#endregion WindowsEvents


		#region Missions / Quests

		/// <summary>
		/// Shows the missions popup for the current map
		/// </summary>
		/// <param name="isDelayed">If set to <c>true</c> missioon popup will be opened after a little time.</param>
		public void ShowMissionsPopup(bool isDelayed = false)
		{
			// Passes null ids, so all active missions of the current map are shown.
			this.ShowMissionsPopup(isDelayed, null);
		}

		/// <summary>
		/// Shows the missions popup for the current map.
		/// If missionsIdToShow values is null or empty, this will show all active missions for that map.
		/// Otherwise, only the missions with id contained in that list will be shown.
		/// </summary>
		/// <param name="isDelayed">If set to <c>true</c> missioon popup will be opened after a little time.</param>
		/// <param name="missionsIdToShow">Missions identifier for those analyzied missions to show must be contained in this list.
		/// If null or empty, all missions will be accepted.</param>
		/// <param name="missionsIdToDisableEntryAnim">Missions identifier for those analyzied missions to show
		/// must be contained in this list or list must be null or empty, to disable entry anim,
		/// otherwise entry anim will be played if ifndDelayed is true</param>
		public void ShowMissionsPopup(bool isDelayed = false,
			List<string> missionsIdToShow = null,
			List<string> missionsIdToDisableEntryAnim = null)
		{
			//Do nothing if Map singleton is not valid
			if (!MapFSM.IsInstanceValid)
			{
				return;
			}

			//Do nothing if missions popup is already showing
			if (this.showingMissionsPopup)
			{
				return;
			}

			this.showingMissionsPopup = true;

			// Any pending delayed open is stopped through its stored handle.
			if (this._showMissionPopupDelayedCoroutine != null)
			{
				this.StopCoroutine(this._showMissionPopupDelayedCoroutine);
				this._showMissionPopupDelayedCoroutine = null;
			}

			if (isDelayed)
			{
				// The flag is already true during the wait, so the delayed open cannot be queued
				// twice.
				this._showMissionPopupDelayedCoroutine = this.StartCoroutine(this.ShowMissionPopupDelayed(missionsIdToShow, missionsIdToDisableEntryAnim));
			}
			else
			{
				this.OpenMissionsPopup(missionsIdToShow, missionsIdToDisableEntryAnim);
			}
		}

		/// <summary>
		/// Close action for missions popup.
		/// </summary>
		public void CloseMissionsPopup(bool hideMissionsButtonAfterClose = false)
		{
			//Avoid closing popup when the window is already closed
			if (!this.showingMissionsPopup)
			{
				return;
			}

			this.showingMissionsPopup = false;

			if (this._showMissionPopupDelayedCoroutine != null)
			{
				this.StopCoroutine(this._showMissionPopupDelayedCoroutine);
				this._showMissionPopupDelayedCoroutine = null;
			}

			this._hideMissionsButtonAfterClose = hideMissionsButtonAfterClose;

			// Subscribed per close and removed in the handler, so each close adds exactly one
			// listener.
			OnExitAnimationEnded += this.HandleOnExitAnimationEnded_MissionsPopup;

			WindowManager.Instance.ClosePopup(WindowId.MissionsPopup, NavigationActionPriority.ExecuteWhenReady);
		}

		private void HandleOnExitAnimationEnded_MissionsPopup(WindowId windowId)
		{
			if (windowId == WindowId.MissionsPopup)
			{
				// Unsubscribes only on the missions popup's exit, since other windows raise the
				// same event.
				OnExitAnimationEnded -= this.HandleOnExitAnimationEnded_MissionsPopup;

				// In both branches ShowMissionsButton(false) runs; only the first also calls
				// HideMissionsButton(true).
				if (this._hideMissionsButtonAfterClose)
				{
					(this.Window.WindowViewConfigurator as DroidBayWindow).ShowMissionsButton(false);
					(this.Window.WindowViewConfigurator as DroidBayWindow).HideMissionsButton(true);
				}
				else
				{
					(this.Window.WindowViewConfigurator as DroidBayWindow).ShowMissionsButton(false);
				}
			}
		}

		private IEnumerator ShowMissionPopupDelayed(
			List<string> missionsIdToShow = null, List<string> missionsIdToDisableEntryAnim = null)
		{
			yield return new WaitForSeconds(this.timeToOpenMissionPopup);

			this._showMissionPopupDelayedCoroutine = null;
			this.OpenMissionsPopup(missionsIdToShow, missionsIdToDisableEntryAnim);
		}

		private void OpenMissionsPopup(List<string> missionsIdToShow = null,
			List<string> missionsIdToDisableEntryAnim = null)
		{
			// List of missions to show can be all missions for current map or a list of selected missions
			List<ObnoNex.Missions.Data.CharacterLevelMissionData> missionsData = this.SelectCurrentMissions(
				missionsIdToShow);

			//If there are no missions return without doing anything else
			if (missionsData == null
				|| missionsData.Count == 0)
			{
				// Nothing opens, so the flag set by ShowMissionsPopup is cleared.
				this.showingMissionsPopup = false;
				return;
			}

			ObnoNex.UI.PopUps.MissionsPopupConfiguration configuration = new ObnoNex.UI.PopUps.MissionsPopupConfiguration();

			configuration.missionsData = missionsData;
			configuration.entryAnimDisabledMissionIds = missionsIdToDisableEntryAnim;
			WindowViewConfiguration windowViewConfiguration = new WindowViewConfiguration(
				new List<object>() { configuration });

			if (OnOpenMissionsPanel != null)
			{
				OnOpenMissionsPanel();
			}

			// Subscribed just before navigating so the missions button hides when this popup
			// enters.
			OnEnter += this.HandleOnEnter_MissionsPopup;

			// Call to open missions popup
			WindowManager.Instance.NavigateTo(WindowId.MissionsPopup, windowViewConfiguration, NavigationActionPriority.ExecuteWhenReady);
		}

		/// <summary>
		/// Selects the current missions.
		/// </summary>
		/// <param name="selectMissionIds">Select mission identifiers.<br/>
		/// If null or empty then all missions will be selected (returned).<br/>
		/// Otherwise will be selected (returned) only those missions
		///		with missyion identifier contained in this parameter.</param>
		/// <returns>The current missions to show according the parameter filter.</returns>
		private List<ObnoNex.Missions.Data.CharacterLevelMissionData> SelectCurrentMissions(
			List<string> selectMissionIds)
		{
			List<ObnoNex.Missions.Data.CharacterLevelMissionData> currentMissionsData =
				DordaTo.Instance.missionsManager.GetCurrentMapActiveMissions();

			//If map has no missions return without doing anything else
			if (currentMissionsData == null
				|| currentMissionsData.Count == 0)
			{
				return null;
			}

			List<ObnoNex.Missions.Data.CharacterLevelMissionData> missionsData;
			// If select mission ids specified then filter current missions selecting
			// only those with ids contained in parameter
			if (selectMissionIds != null
				&& selectMissionIds.Count > 0)
			{
				// Keeps the map's order; ids with no matching mission are dropped, so the result
				// can be empty.
				missionsData =
					(from missionData in currentMissionsData
					 where selectMissionIds.Contains(missionData.id)
					 select missionData).ToList();
			}
			else
			{
				// Returns the manager's list itself, not a copy.
				missionsData = currentMissionsData;
			}

			return missionsData;
		}

		private void HandleOnEnter_MissionsPopup(WindowId windowId)
		{
			// Other windows entering leave the subscription in place.
			if (windowId == WindowId.MissionsPopup)
			{
				OnEnter -= this.HandleOnEnter_MissionsPopup;
				(this.Window.WindowViewConfigurator as DroidBayWindow).HideMissionsButton(false);
			}
		}
		#endregion // Missions / Quests

		#endregion Private Methods
	}
}
