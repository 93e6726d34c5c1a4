/*
 * Lose panel used when a collect-tile mission is active. Before the panel shows, it labels the
 * first tile type of the first active mission for the current chapter and level with that tile's
 * icon. It also shows the negative count of tiles collected but not saved. Both buttons first go
 * back one window. One then opens the soft-lose store, and the other opens LosePopup with the
 * current level as its parameter.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.Missions.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
	public class LoseMissionExpertWindowLogic : GamePanelWindowLogic
	{
		[Header("Missions References")]
		[SerializeField]
		protected TextMeshProUGUI missionTileAmountLabel;

		[SerializeField]
		protected Image missionTileIcon;

		/// <summary>
		/// Raised only from OpenLosePopup, after navigation to LosePopup has been requested.
		/// </summary>
		public static event Action OnLoseGame;

		protected void Initialize()
		{
			ConfigureMission();
		}

		private void ConfigureMission()
		{
			string chapterNumber = Singleton<BlackBoard>.Instance.chapterName;
			int levelNumber = Singleton<BlackBoard>.Instance.LevelNumber;
			List<CharacterLevelCollectTileMissionData> list = Singleton<DordaTo>.Instance.missionsManager.GetCurrentActiveCollectTileMissionDatasForLevel(chapterNumber, levelNumber, true);
			// A missing list, entry or tile type at any step stops the configuration and leaves
			// the label and icon as they were.
			if (list == null || list.Count <= 0)
			{
				return;
			}
			CharacterLevelCollectTileMissionData characterLevelCollectTileMissionData = list[0];
			if (characterLevelCollectTileMissionData == null)
			{
				return;
			}
			List<CollectTileData> tileTypesToCollect = characterLevelCollectTileMissionData.tileTypesToCollect;
			if (tileTypesToCollect == null || tileTypesToCollect.Count == 0)
			{
				return;
			}
			CollectTileData collectTileData = tileTypesToCollect[0];
			if (collectTileData == null)
			{
				return;
			}
			int currentCollectedTilesNotSaved = Singleton<DordaTo>.Instance.missionsManager.GetCurrentCollectedTilesNotSaved();
			if (missionTileAmountLabel != null)
			{
				// For example, 7 collected but unsaved tiles are shown as "-7".
				missionTileAmountLabel.text = "-" + currentCollectedTilesNotSaved;
			}
			if (missionTileIcon != null)
			{
				// The sprite name is the tile's icon value with ".png" appended.
				missionTileIcon.sprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(collectTileData.icon + ".png");
			}
		}

		public void OpenSoftLose()
		{
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
			Singleton<DordaTo>.Instance.paymentsManager.ShowSoftLoseVirtualStore();
		}

		public void OpenLosePopup()
		{
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
			List<object> list = new List<object>();
			list.Add(Singleton<BlackBoard>.Instance.Level);
			Singleton<WindowManager>.Instance.NavigateTo(WindowId.LosePopup, new WindowViewConfiguration(WindowContext.Lose_OutOfMoves, list), NavigationActionPriority.ExecuteWhenReady);
			if (LoseMissionExpertWindowLogic.OnLoseGame != null)
			{
				LoseMissionExpertWindowLogic.OnLoseGame();
			}
		}

		protected override void WindowPreShow(Window window, bool forward)
		{
			// The mission label and icon are filled in before the base pre-show runs.
			Initialize();
			base.WindowPreShow(window, forward);
		}
	}
}
