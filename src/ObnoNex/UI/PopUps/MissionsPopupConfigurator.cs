/*
 * Builds the missions popup list. DynamicConfigure reads a MissionsPopupConfiguration from
 * parameter 0, and UpdateContent rereads the current map's active missions; both go through
 * ConfigurePopUpInfo. That method destroys the previous buttons, turns on scrolling and the mask
 * at four or more missions, and creates one MissionButtonController per mission. It then resizes
 * the background, updates the completed-missions badge and raises OnConfiguredMissionItems with
 * the new buttons. Awake and OnDestroy pair the event subscriptions with the BradeVan camera and
 * layer registrations. A level button click, or the path camera starting to move, closes the popup
 * through DroidBayWindowLogic.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.Windows;
using ObnoNex.Missions.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
	public class MissionsPopupConfigurator : WindowViewConfigurator
	{
		/// <summary>
		/// Static callback raised after each rebuild with the live missionsInstances list, not a
		/// copy of it.
		/// </summary>
		public static Action<List<GameObject>> OnConfiguredMissionItems;

		private const int MISSIONS_ITEMS_INFO_INDEX = 0;

		[Header("PopUp References")]
		public GameObject notificationContent;

		public TextMeshProUGUI notificationCountText;

		public ScrollRect scrollRect;

		public GameObject mask;

		public RectTransform expandableBackground;

		[Header("Missions References")]
		public GameObject missionPrefab;

		public RectTransform missionsContent;

		/// <summary>
		/// Background height for a single mission; each additional mission adds
		/// offsetForEachMission.
		/// </summary>
		public float oneMissionHeight = 865f;

		public float offsetForEachMission = 450f;

		/// <summary>
		/// Background size captured in Awake and restored when four or more missions make the list
		/// scroll.
		/// </summary>
		private Vector2 originalExpandableBackgroundSizeDelta;

		private List<GameObject> missionsInstances = new List<GameObject>();

		private List<string> entryAnimDisabledMissionIds;

		public List<GameObject> MissionButtons => missionsInstances;

		private void Awake()
		{
			originalExpandableBackgroundSizeDelta = expandableBackground.sizeDelta;
			AbstractLevelButton.OnButtonClicked += AbstractLevelButton_OnButtonClicked;
			MovePathCameraBehaviour.OnMovingStarting += MovePathCameraBehaviour_OnMovingStarting;
			// Registered here and removed in OnDestroy; the removal is skipped if the BradeVan
			// instance is no longer valid.
			Singleton<BradeVan>.Instance.AddNewCameraForRaycast(Singleton<WindowManager>.Instance.Canvas.worldCamera);
			Singleton<BradeVan>.Instance.AddNewLayerToIgnore(LayerMask.NameToLayer("Collisionable"));
		}

		private void OnDestroy()
		{
			AbstractLevelButton.OnButtonClicked -= AbstractLevelButton_OnButtonClicked;
			MovePathCameraBehaviour.OnMovingStarting -= MovePathCameraBehaviour_OnMovingStarting;
			if (Singleton<BradeVan>.IsInstanceValid)
			{
				Singleton<BradeVan>.Instance.RemoveLayerToIgnore(LayerMask.NameToLayer("Collisionable"));
				Singleton<BradeVan>.Instance.RemoveCameraForRaycast(Singleton<WindowManager>.Instance.Canvas.worldCamera);
			}
			StopCoroutine("AutoPopupBack");
		}

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
		{
			if (!(configuration == null) && configuration.parameters != null && configuration.parameters.Count > 0)
			{
				MissionsPopupConfiguration missionsPopupConfiguration = configuration.parameters[0] as MissionsPopupConfiguration;
				if (missionsPopupConfiguration != null)
				{
					List<CharacterLevelMissionData> missionsData = missionsPopupConfiguration.missionsData;
					if (missionsData != null)
					{
						// Must be set before ConfigurePopUpInfo, because GenerateMissionButton
						// reads it for each mission.
						entryAnimDisabledMissionIds = missionsPopupConfiguration.entryAnimDisabledMissionIds;
						ConfigurePopUpInfo(missionsData);
					}
				}
			}
		}

		public void UpdateContent()
		{
			List<CharacterLevelMissionData> currentMapActiveMissions = Singleton<DordaTo>.Instance.missionsManager.GetCurrentMapActiveMissions();
			// A null or empty list leaves the current buttons in place instead of clearing them.
			if (currentMapActiveMissions != null && currentMapActiveMissions.Count != 0)
			{
				ConfigurePopUpInfo(currentMapActiveMissions);
			}
		}

		private void AbstractLevelButton_OnButtonClicked(int obj)
		{
			// The handler unsubscribes itself, so a second click does not request a second close.
			// The current window's logic is expected to be a DroidBayWindowLogic.
			AbstractLevelButton.OnButtonClicked -= AbstractLevelButton_OnButtonClicked;
			(Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as DroidBayWindowLogic).CloseMissionsPopup(false);
		}

		private void MovePathCameraBehaviour_OnMovingStarting()
		{
			MovePathCameraBehaviour.OnMovingStarting -= MovePathCameraBehaviour_OnMovingStarting;
			(Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as DroidBayWindowLogic).CloseMissionsPopup(false);
		}

		private void ConfigurePopUpInfo(List<CharacterLevelMissionData> popupInfo)
		{
			Clear();
			if (popupInfo == null)
			{
				return;
			}
			// This threshold counts every list entry, including null ones, while the background
			// resize counts only the buttons actually created.
			if (popupInfo.Count >= 4)
			{
				scrollRect.enabled = true;
				if (mask != null)
				{
					mask.SetActive(value: true);
				}
			}
			else
			{
				scrollRect.enabled = false;
				if (mask != null)
				{
					mask.SetActive(value: false);
				}
			}
			for (int i = 0; i < popupInfo.Count; i++)
			{
				CharacterLevelMissionData characterLevelMissionData = popupInfo[i];
				if (characterLevelMissionData != null)
				{
					GenerateMissionButton(characterLevelMissionData);
				}
			}
			ExpandSizeOfPanelToFitMissionButtons();
			ConfigureNotifications();
			// Fires even when no buttons were created, passing an empty list.
			if (OnConfiguredMissionItems != null)
			{
				OnConfiguredMissionItems(missionsInstances);
			}
		}

		private void GenerateMissionButton(CharacterLevelMissionData missionData)
		{
			if (missionData != null && !(missionPrefab == null) && !(missionsContent == null))
			{
				string id = missionData.id;
				// SetParent keeps the world transform by default, which can change the local
				// scale, so the scale is reset to 1 after reparenting.
				GameObject gameObject = UnityEngine.Object.Instantiate(missionPrefab);
				gameObject.transform.SetParent(missionsContent);
				gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
				MissionButtonController component = gameObject.GetComponent<MissionButtonController>();
				if (component == null)
				{
					// A prefab without a MissionButtonController is discarded and is not added to
					// missionsInstances.
					UnityEngine.Object.Destroy(gameObject);
				}
				else
				{
					if (entryAnimDisabledMissionIds != null && entryAnimDisabledMissionIds.Contains(id))
					{
						component.entryAnimAuto = false;
					}
					missionsInstances.Add(gameObject);
					component.Configure(missionData, this);
				}
			}
		}

		private void ExpandSizeOfPanelToFitMissionButtons()
		{
			// With four or more buttons the list scrolls, so the background returns to its
			// original size.
			if (missionsInstances.Count >= 4)
			{
				expandableBackground.sizeDelta = originalExpandableBackgroundSizeDelta;
				return;
			}
			// With the default values, 2 buttons give num 1 and a height of 865 + 450 = 1315, and
			// 1 button gives 865. With 0 buttons the height is 865 − 450 = 415.
			int num = missionsInstances.Count - 1;
			expandableBackground.sizeDelta = new Vector2(expandableBackground.sizeDelta.x, oneMissionHeight + offsetForEachMission * (float)num);
		}

		private void ConfigureNotifications()
		{
			// The badge shows the number of completed active missions on the current map and is
			// hidden when that number is zero.
			int currentMapCompletedActiveMissionsCount = Singleton<DordaTo>.Instance.missionsManager.GetCurrentMapCompletedActiveMissionsCount();
			if (currentMapCompletedActiveMissionsCount > 0)
			{
				if (notificationContent != null)
				{
					notificationContent.SetActive(value: true);
				}
				if (notificationCountText != null)
				{
					notificationCountText.text = currentMapCompletedActiveMissionsCount.ToString();
				}
			}
			else if (notificationContent != null)
			{
				notificationContent.SetActive(value: false);
			}
		}

		private void Clear()
		{
			if (missionsInstances != null)
			{
				for (int i = 0; i < missionsInstances.Count; i++)
				{
					GameObject gameObject = missionsInstances[i];
					if (!(gameObject == null))
					{
						// Destroy is deferred to the end of the frame, so the old objects still
						// exist while the new buttons are created in the same call.
						UnityEngine.Object.Destroy(gameObject);
					}
				}
				missionsInstances.Clear();
			}
		}
	}
}
