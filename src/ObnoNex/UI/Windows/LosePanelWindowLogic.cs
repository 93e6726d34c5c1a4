/*
 * Lose panel logic. Before the panel shows, it registers a lose-condition action with SWGame,
 * initialises the remaining-goal UI and shows either the lost or the infinite battery-life
 * graphic. Retry reloads the active scene as a restart once lives are available. Exit finishes the
 * lose action without a win and goes back, with an exit action that returns to DroidBay.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Menu.Loading;
using ObnoNex.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace ObnoNex.UI.Windows
{
	public class LosePanelWindowLogic : GamePanelWindowLogic
	{
		[Header("References")]
		[SerializeField]
		private GameObject lostBatteryLife;

		[SerializeField]
		private GameObject infiniteBatteryLife;

		[SerializeField]
		private RemainGoalUIConfigurator remainGoalUIConfigurator;

		public void Initialize()
		{
			Singleton<SWGame>.Instance.Logic.AddActionLoseConditionReached(PanelAction);
			remainGoalUIConfigurator.InitComponent();
			if (Singleton<DordaTo>.Instance.healthController.IsInfiniteLivesActive)
			{
				lostBatteryLife.SetActive(false);
				infiniteBatteryLife.SetActive(true);
			}
			else
			{
				lostBatteryLife.SetActive(true);
				infiniteBatteryLife.SetActive(false);
			}
		}

		private void OnDestroy()
		{
			// Removes the store subscription if the window is destroyed while the store is still
			// open.
			PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
		}

		public override void Retry()
		{
			base.Retry();
			// Subscribed before the lives check, so closing the MoreLives store re-enables the
			// buttons. When a life is available, the callback removes the subscription and reloads
			// the level.
			PaymentsManager.OnVirtualStoreClosed += HandleVirtalStoreClosed_Lives;
			Singleton<RenneZoUtils>.Instance.ExecuteIfHasLives(delegate
			{
				PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
				Singleton<BlackBoard>.Instance.isRestart = true;
				LoadingScreen.Instance.LoadScene(SceneManager.GetActiveScene().name, Screen.orientation, -1, _showTip: true);
			});
		}

		public override void Exit()
		{
			base.Exit();
			Singleton<BlackBoard>.Instance.cameFromGame = true;
			Singleton<SWGame>.Instance.Logic.FinishOneActionLoseConditionReached(win: false);
			exitAction = delegate
			{
				Singleton<RenneZoUtils>.Instance.GoToDroidBayFromGame();
			};
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
		}

		private bool PanelAction()
		{
			return false;
		}

		protected override void WindowPreShow(Window window, bool forward)
		{
			Initialize();
			base.WindowPreShow(window, forward);
		}

		private void HandleVirtalStoreClosed_Lives(string popupId)
		{
			// Closing any other store popup leaves the subscription and the pending retry
			// untouched.
			if (popupId == "MoreLives")
			{
				PaymentsManager.OnVirtualStoreClosed -= HandleVirtalStoreClosed_Lives;
				EnableButtons();
				pendingRetry = false;
			}
		}
	}
}
