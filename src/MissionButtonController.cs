/*
 * Drives one mission button in the missions popup. Configure copies mission data into the texts,
 * icon and progress values, and hides a not-yet-completed button whose appear animation has never
 * played. The entry animation starts either from the popup event chosen in Awake or from a direct
 * ExecuteEntryAnimation call. It shows the appear animation, tweens the fill bar from previous to
 * current progress, plays the complete animation on reaching 100%, and raises events. A tap
 * collects the reward when the mission is complete and otherwise moves the map to a target level.
 * isConfigured gates the entry coroutine, isEntryAnimFinished gates taps on completed missions,
 * and isCollecting blocks repeated collects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.DroidBay;
using ObnoNex.Missions.Data;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using ObnoNex.UI.PopUps;
using ObnoNex.Maps;
using ObnoNex.UI.Windows;

public class MissionButtonController : MonoBehaviour {
	#region enums
	public enum GoToLevelType{
		GoToNextLevel,			//El siguiente nivel al más alto alcanzado 
		GoToNextMissionTarget	//El siguiente nivel objetivo de la misión 
	}
	#endregion

	#region static members 
	/// <summary>
	/// Static and keyed by mission id, so every button shares these, and listeners must filter by
	/// id.
	/// </summary>
	public static event Action<string> OnMissionButtonNeedsAnimationProgressSave;
	public static event Action<string> OnMissionButtonCollect;
	/// <summary>
	/// These are plain static delegates rather than events, so any code can also assign or invoke
	/// them directly.
	/// </summary>
	public static Action<string> OnButtonPushed;
	public static Action<string> OnEntryAnimationFinished;

	#endregion
	#region fields
	[Header("References")]
	public Image iconImage;
	public Text rewardXPText;
	public Text descriptionText;
	public Text percentageCompletedText;
	public Image progressBarImage;
	public Image progressGoalIconImage;
	public Animator myAnimator;

	[Space (5)]
	[Header("Configuration")]
	public GoToLevelType goToLevelType = GoToLevelType.GoToNextMissionTarget;
	public MissionPopupEntryAnimationEvent entryAnimationEvent = MissionPopupEntryAnimationEvent.ON_ENTER_MISSION_POPUP;
	/// <summary>
	/// When false, the popup event does not start the entry animation, and ExecuteEntryAnimation
	/// must be called from elsewhere.
	/// </summary>
	[HideInInspector] public bool entryAnimAuto = true;
	[HideInInspector] public bool hiddenAfterPopupOpened;
	[HideInInspector] public bool disableCollectReward;


	[Space (5)]
	public Image fillBarImage;
	public float fillBarDuration;
	public AnimationCurve fillBarAnimCurve;

	/// <summary>
	/// True when percentageCompleted is at least 1; it decides between collecting and travelling on
	/// tap.
	/// </summary>
	[SerializeField] private bool iscompleted;
	private bool isConfigured;
	[SerializeField] private bool isEntryAnimFinished;
	private bool isCollecting;
	private bool hasToPlayAppearAnim;
	private List<int> levelsTargetToGo;
	private MissionsPopupConfigurator missionsPopUpConfigurator;
	private string missionId;
	private CharacterLevelMissionData missionData;
	private string clickAudioKey = "UI_CollectButton";
	private FillType fillType;
	private float initialPercentage; //porcentaje registrado en sesión anterior
	private float finalPercentage;	//porcentaje a animar o su valor si no hay CaminatedNodes para esta mission
	/// <summary>
	/// Tile counts shown in the label for COLLECT missions; they are interpolated during FillBar.
	/// </summary>
	private int initialCollectedTileCount;
	private int finalCollectedTileCount;
	private int targetTileToCollectCount;
	#endregion

	#region properties
	public string MissionId{
		get { return missionId; }
	}
	#endregion

	#region MonoBehaviour methods
	/// <summary>
	/// Only the two listed entryAnimationEvent values subscribe. With any other value nothing
	/// subscribes, and the entry animation needs an explicit call.
	/// </summary>
	void Awake() {
		if (entryAnimationEvent == MissionPopupEntryAnimationEvent.ON_OPEN_MISSION_POPUP) {
			MissionsPopupWindowLogic.OnOpenMissionsPanel += HandleOnOpenMissionsPanel;
		}
		if (entryAnimationEvent == MissionPopupEntryAnimationEvent.ON_ENTER_MISSION_POPUP) {
			RenneZoWindowLogic.OnEnter += HandleOnEnter;
		}
	}

	/// <summary>
	/// Removing both handlers is harmless even when Awake added only one.
	/// </summary>
	void OnDestroy(){
		MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
		RenneZoWindowLogic.OnEnter -= HandleOnEnter;
		StopAllCoroutines ();
	}
	#endregion
	#region API methods

	/// <summary>
	/// missionId must be set before ConfigureMission, because the appear-animation lookup there
	/// reads it.
	/// </summary>
	public void Configure(CharacterLevelMissionData missionData, MissionsPopupConfigurator missionsPopUpConfigurator){
		if (missionData == null) {
			return;
		}

		missionId = missionData.id;
		isCollecting = false;
		this.missionsPopUpConfigurator = missionsPopUpConfigurator;
		this.missionData = missionData;
		ConfigureMission (missionData);
		// One frame later, a completed mission with no progress change and no pending appear
		// animation skips the entry sequence. It is marked finished and jumped to its completed
		// look, so it can be tapped at once.
		Singleton<RenneZoUtils>.Instance.DoAfterFrames(1, delegate {
			if(this.iscompleted && this.initialPercentage == this.finalPercentage && !this.hasToPlayAppearAnim){
				this.isEntryAnimFinished = true;
				this.myAnimator.SetTrigger("RushComplete");
			}
		});
	}

	/// <summary>
	/// The click sound plays even when the tap is then ignored. A completed mission cannot be
	/// collected until its entry animation has finished.
	/// </summary>
	public void TapButton() {
		AudioEventsBroadcaster.SendAudioEvent (clickAudioKey, MasterSoundManager.EventOption.PLAY);
		if (!isEntryAnimFinished && iscompleted) {
			return;
		}
		if (OnButtonPushed != null) {
			OnButtonPushed.Invoke (missionId);
		}
		if (iscompleted) {
			CollectReward();
		} else {
			GotoLevel ();
		}
	}
		
	public void ExecuteEntryAnimation(){
		StartCoroutine (OpenPopUpLogicChain ());
	}

	public void ShowAvailable() {
		if (myAnimator == null) {
			return;
		}
		myAnimator.SetTrigger("Available");
	}

	#endregion

	#region private methods
	private void ConfigureMission (CharacterLevelMissionData missionData) {
		if (missionData == null) {
			return;
		}
		// Both percentages are clamped to 1, so a previous value of 1.3 is treated as 1 and the
		// bar never overfills.
		iscompleted = missionData.percentageCompleted >= 1;
		if (iconImage != null && !string.IsNullOrEmpty(missionData.icon) && DroidBayFSM.IsInstanceValid && DroidBayFSM.Instance.portraitAtlas != null) {
			iconImage.sprite = DroidBayFSM.Instance.portraitAtlas.GetPortraitSpriteFromAtlas(missionData.icon);
		}
		if (rewardXPText != null) {
			rewardXPText.text = FormatRewardXPText(missionData.rewardXP);
		}
		if (descriptionText != null) {
			descriptionText.text = missionData.description;
		}
		initialPercentage = missionData.percentagePrevious;
		if (initialPercentage > 1) {
			initialPercentage = 1;
		}
		finalPercentage = missionData.percentageCompleted;
		if (finalPercentage > 1) {
			finalPercentage = 1;
		}
		if (progressBarImage != null) {
			// progressBarImage is set to the starting value here, while FillBar tweens
			// fillBarImage.
			progressBarImage.fillAmount = initialPercentage;
		}
		// A mission whose appear animation is not yet recorded starts invisible (alpha 0) until
		// the entry animation shows it. Completed missions are never hidden here.
		hasToPlayAppearAnim = !Singleton<DordaTo>.Instance.missionsManager.missionsDataController.GetIfAppearedAnimHasPlayedForMissionId(missionId);
		if (hasToPlayAppearAnim && !iscompleted) {
			Hide ();
		} 
		levelsTargetToGo = missionData.GetLevelNumbersToGo();
		// A COLLECT mission is cast with "as"; if the object is not that subtype,
		// ConfigureCollectTileMission returns at once and fillType is left unset by this call.
		switch (missionData.type) {
		case CharacterLevelMissionType.COLLECT:
			ConfigureCollectTileMission (missionData as CharacterLevelCollectTileMissionData);
			break;
		default:
			ConfigurePercentageMission(missionData);
			break;
		}
		isConfigured = true;
	}

	/// <summary>
	/// The label starts at the rounded initial percentage; FillBar animates it afterwards.
	/// </summary>
	private void ConfigurePercentageMission(CharacterLevelMissionData missionData) {
		if (missionData == null) {
			return;
		}
		if (percentageCompletedText != null) {
			percentageCompletedText.text = FormatPercentageToText(initialPercentage);
		}
		if (progressGoalIconImage != null) {
			progressGoalIconImage.gameObject.SetActive(false);
		}
		fillType = FillType.PERCENTAGE;
	}

	private void ConfigureCollectTileMission(CharacterLevelCollectTileMissionData missionData) {
		if (missionData == null) {
			return;
		}
		// Only the first entry of each tile list is used. A null or empty list, or a null first
		// entry, counts as 0.
		CollectTileData targetTileCollectedType = null;
		List<CollectTileData> targetTileCollectedTypes = missionData.tileTypesToCollect;
		if (targetTileCollectedTypes == null || targetTileCollectedTypes.Count == 0) {
			targetTileToCollectCount = 0;
		} else {
			targetTileCollectedType = targetTileCollectedTypes[0];
			if (targetTileCollectedType == null) {
				targetTileToCollectCount = 0;
			} else {
				targetTileToCollectCount = targetTileCollectedType.count;
			}
		}
		if (percentageCompletedText != null) {
			//Obtener el número de tiles coleccionados acumulados
			int collectedTileCount = 0;
			List<CollectTileData> previousTileCollectedTypes = missionData.previousTileTypesCollected;
			if (previousTileCollectedTypes == null || previousTileCollectedTypes.Count == 0) {
				collectedTileCount = 0;
			} else {
				CollectTileData previousTileCollectedType = previousTileCollectedTypes[0];
				if (previousTileCollectedType == null) {
					collectedTileCount = 0;
				} else {
					collectedTileCount = previousTileCollectedType.count;
				}
			}

			List<CollectTileData> tileCollectedTypes = missionData.tileTypesCollected;
			if(tileCollectedTypes == null || tileCollectedTypes.Count == 0){
				finalCollectedTileCount = 0;
			}else{
				CollectTileData tileCollectedType = tileCollectedTypes[0];
				if(tileCollectedType == null){
					finalCollectedTileCount = 0;
				}else{
					finalCollectedTileCount = tileCollectedType.count;
				}
			}

			//Elegir cuál debe ser el initialCollectedTileCount, comparando el número de nudos derecorridos con el número de nudos que
			//tendría que haber sido recorridos la última vez que se cambió el porcentaje de la misión. Si coinciden es que este número de 
			//tile collected acumulados está correctamente calculado, si no es mejor no recurrir a él como initialCollectedTileCount porque es
			//trampa empezar por este número. 
			if(initialPercentage != finalPercentage){
				// For example, previous 3 and current 7 with changed progress show 3/10 and then
				// animate to 7/10. Unchanged progress shows 7/10 directly.
				initialCollectedTileCount = collectedTileCount;
			}else{
				initialCollectedTileCount = finalCollectedTileCount;
			}

			percentageCompletedText.text = FormatTilesCollectToText(initialCollectedTileCount, targetTileToCollectCount);
		}
		if (progressGoalIconImage != null) {
			if (targetTileCollectedType != null && !string.IsNullOrEmpty(targetTileCollectedType.icon)) {
				// The icon name gets ".png" appended before the atlas lookup; with no sprite
				// found, the goal icon is hidden.
				Sprite iconSprite = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(targetTileCollectedType.icon  + ".png");
				if (iconSprite != null) {
					progressGoalIconImage.sprite = iconSprite;
					progressGoalIconImage.gameObject.SetActive(true);
				} else {
					progressGoalIconImage.gameObject.SetActive(false);
				}
			} else {
				progressGoalIconImage.gameObject.SetActive(false);
			}
		}
		fillType = FillType.COLLECT_TILE;
	}

	/// <summary>
	/// Hide and Show only change the CanvasGroup alpha. Without a CanvasGroup they do nothing and
	/// the button stays visible.
	/// </summary>
	private void Hide() {
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null) {
			return;
		}
		canvasGroup.alpha = 0;
	}	

	private void Show() {
		CanvasGroup canvasGroup = GetComponent<CanvasGroup>();
		if (canvasGroup == null) {
			return;
		}
		canvasGroup.alpha = 1;
	}	

	private string FormatRewardXPText(int rewardXP) {
		return ("+" + rewardXP.ToString());
	}

	/// <summary>
	/// Rounds to the nearest whole percent: 0.456 gives "46%".
	/// </summary>
	private string FormatPercentageToText (float percentageCompleted) {
		int text = Mathf.RoundToInt (percentageCompleted * 100);
		return  text + "%";
	}

	private string FormatTilesCollectToText (int collecTile, int targetTile) {
		return collecTile + "/" + targetTile;
	}

	private void CollectReward () {
		if (disableCollectReward) {
			return;
		}
		if (string.IsNullOrEmpty (missionId)) {
			return;
		}
		// isCollecting blocks a second collect on this button while one is in progress.
		if (isCollecting) {
			return;
		}
		isCollecting = true;
		(Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as ObnoNex.UI.Windows.DroidBayWindow).DisableBackButton();
		StartCoroutine (CollectProcess());
	}

	/// <summary>
	/// levelsTargetToGo holds 1-based level numbers, and goToLevel is 0-based. With several
	/// targets, the button walks through them on successive taps, using the stored last level. For
	/// targets [4,7,9], last 7 gives 9 (index 8), and last 9 falls past the end and wraps to 4
	/// (index 3). A stored value below 0 means no earlier visit and starts at the first target.
	/// </summary>
	private void GotoLevel() {
		int goToLevel = 0;
		if (goToLevelType == GoToLevelType.GoToNextLevel) {
			bool hasUnvisitedNodes;
			int chapterIndex;
			goToLevel = Singleton<DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(MapFSM.Instance.pathDrawer.name, out hasUnvisitedNodes, out chapterIndex);
		} else {
			if(levelsTargetToGo == null || levelsTargetToGo.Count == 0){
				bool hasUnvisitedNodes;
				int chapterIndex;
				goToLevel = Singleton<DordaTo>.Instance.memoryCard.progression.GetNextLevelFromChapter(MapFSM.Instance.pathDrawer.name, out hasUnvisitedNodes, out chapterIndex);
			} else {
				if (levelsTargetToGo.Count == 1) {
					goToLevel = levelsTargetToGo [0] - 1;	//En base 0
				} else {
					int lastLevelGoneTo = Singleton<DordaTo>.Instance.missionsManager.GetLastLevelNumberGoneByMissionId(missionId);
					int newLevelCameFrom = 0;
					if (lastLevelGoneTo < 0) {
						newLevelCameFrom = levelsTargetToGo [0];
					} else {
						int index = -1;
						int i;
						for (int j = 0; j < levelsTargetToGo.Count; j++) {
							i = levelsTargetToGo [j];
							if (i == lastLevelGoneTo) {
								index = j + 1;
								break;
							}
						}
						if (index >= 0 && index < levelsTargetToGo.Count) {
							newLevelCameFrom = levelsTargetToGo [index];
						} else {
							newLevelCameFrom = levelsTargetToGo [0];
						}
					}
					//save newIndex
					Singleton<DordaTo>.Instance.missionsManager.SetLastLevelNumberGoneByMissionId(missionId, newLevelCameFrom);
					goToLevel = newLevelCameFrom - 1;	//En base 0
				}
			}
		}
		// The node distance to the chosen level is passed to the camera auto-move.
		float distance = Singleton<DordaTo>.Instance.configuration.progression.GetNodeDistance (MapFSM.Instance.pathDrawer.name, goToLevel);
		StartCoroutine (StartMoving(goToLevel, distance));
		Debug.Log ("Go to Level");
	}
	#endregion
	#region async methods
	/// <summary>
	/// Records the current animator state before triggering, waits until the state changes, then
	/// waits the new state's length. Only after that does it raise the collect event and start the
	/// rewards sequence.
	/// </summary>
	IEnumerator CollectProcess(){
		AnimatorStateInfo stateInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
		myAnimator.SetTrigger("TapComplete");
		while (stateInfo.fullPathHash == myAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) {
			yield return null;
		}
		stateInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
		float animDuration = stateInfo.length;
		yield return new WaitForSeconds (animDuration);
		if (OnMissionButtonCollect != null) {
			OnMissionButtonCollect.Invoke (missionId);	//El controller de las misiones reaccionará escuchando este evento y desde su controlador esgestionará las recompensas. 	
		}
		Singleton<DordaTo>.Instance.missionsManager.ExecuteRewardsSequenceForMissionId (missionId, true);
	}

	/// <summary>
	/// Waits one frame before telling the map to move and starting the camera.
	/// </summary>
	IEnumerator StartMoving( int levelIndex, float distance){
		yield return null;
		MapFSM.Instance.freeState.MovingToNextLevel (levelIndex);
		MapFSM.Instance.moveCameraBehaviour.StartAutoMove (distance, 1.0f);
	}

	/// <summary>
	/// Waits until Configure has run. The appear animation waits for two state changes: into the
	/// appear state and then out of it. The played flag is saved for completed missions too, so
	/// they never get the appear animation later.
	/// </summary>
	IEnumerator OpenPopUpLogicChain() {
		while (!isConfigured) {
			yield return null;
		}
		if (hasToPlayAppearAnim) {
			if (!iscompleted) {
				Show ();
				AnimatorStateInfo stateInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
				myAnimator.SetTrigger("Appear");
				while (stateInfo.fullPathHash == myAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) {
					yield return null;
				}
				stateInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
				while (stateInfo.fullPathHash == myAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) {
					yield return null;
				}
			}
			Singleton<DordaTo>.Instance.missionsManager.missionsDataController.SaveHasPlayedInitialAnimationForMissionId (missionId);
		}
		// The fill, the complete transition and the save event run only when progress changed
		// since the previous session.
		if (initialPercentage != finalPercentage) {
			yield return StartCoroutine(FillBar ());
			if (finalPercentage >= 1) {
				yield return StartCoroutine(CompleteMissionTransition());
			}
			if (OnMissionButtonNeedsAnimationProgressSave != null) {
				OnMissionButtonNeedsAnimationProgressSave.Invoke (missionId);
			}
		}
		isEntryAnimFinished = true;
		if (OnEntryAnimationFinished != null) {
			OnEntryAnimationFinished.Invoke (missionId);
		}
	}

	/// <summary>
	/// Tweens fillBarImage to finalPercentage. Each frame the label uses the bar's current fill
	/// amount as the interpolation factor: with initial 0.2, final 0.6 and fill 0.5, it shows
	/// "40%". When the tween completes, the label is set to the exact final value.
	/// </summary>
	IEnumerator FillBar(){
		bool isTweening = true;
		fillBarImage.DOFillAmount (finalPercentage, fillBarDuration).SetEase (fillBarAnimCurve).OnComplete (delegate{
			isTweening = false;
		});
		if (fillType == FillType.COLLECT_TILE) {
			while (isTweening) {
				percentageCompletedText.text = FormatTilesCollectToText(Mathf.RoundToInt(Mathf.Lerp(initialCollectedTileCount, finalCollectedTileCount, fillBarImage.fillAmount)), targetTileToCollectCount);
				yield return null;
			}
			percentageCompletedText.text = FormatTilesCollectToText (finalCollectedTileCount, targetTileToCollectCount);
		} else {
			while (isTweening) {
				percentageCompletedText.text = FormatPercentageToText (Mathf.Lerp (initialPercentage, finalPercentage, fillBarImage.fillAmount));
				yield return null;
			}
			percentageCompletedText.text = FormatPercentageToText (finalPercentage);
		}
	}
	/// <summary>
	/// Waits for the switch into the state started by "Complete" and then for the switch out of it.
	/// </summary>
	IEnumerator CompleteMissionTransition () {
		AnimatorStateInfo animatorInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
		myAnimator.SetTrigger("Complete");
		while (animatorInfo.fullPathHash == myAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) {
			yield return null;
		}
		animatorInfo = myAnimator.GetCurrentAnimatorStateInfo(0);
		while (animatorInfo.fullPathHash == myAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash) {
			yield return null;
		}
	}

	#endregion

	#region Events methods
	/// <summary>
	/// Unsubscribes first, so only the first panel open starts the entry animation.
	/// </summary>
	void HandleOnOpenMissionsPanel () {
		MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
		ManageEntryAnimationExecution ();
	}

	/// <summary>
	/// Reacts only to the missions popup, and unsubscribes once it has.
	/// </summary>
	void HandleOnEnter (WindowId windowId) {
		if (windowId == WindowId.MissionsPopup) {
			RenneZoWindowLogic.OnEnter -= HandleOnEnter;
			ManageEntryAnimationExecution ();
		}
	}

	/// <summary>
	/// hiddenAfterPopupOpened suppresses the automatic entry. Otherwise a hidden, incomplete button
	/// is made visible before the animation starts.
	/// </summary>
	void ManageEntryAnimationExecution () {
		if (hiddenAfterPopupOpened) {
			return;
		}
		if (entryAnimAuto) {
			if (hasToPlayAppearAnim && !iscompleted) {
				Show ();
			}
			ExecuteEntryAnimation ();
		}
	}
	#endregion
}
