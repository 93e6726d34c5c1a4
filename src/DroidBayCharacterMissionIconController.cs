/*
 * Fills a droid-bay character icon from mission info and opens that character's progress popup on
 * request. Configure stores the data and starts LoadData, which waits until the droid bay scene
 * and portrait atlas exist before it sets the texts and sprites and shows one of three icons.
 * ShowCharacterInfo builds the popup payload and runs PopUpsChainLogic. That coroutine opens a
 * background popup, waits for its open event, opens the progress popup, waits for its close event,
 * then navigates back. Two flags shared between the coroutine and the event handlers gate each
 * wait.
 */
using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.DroidBay;
using ObnoNex.Missions.Data;
using ObnoNex.UI.PopUps;

public class DroidBayCharacterMissionIconController : MonoBehaviour {
	#region fields
	[Header("References")]
	public Image unlockedIconImage;
	public Image lockedIconImage;
	public Image unknownIconImage;
	public TMPro.TextMeshProUGUI characterNameText;
	public TMPro.TextMeshProUGUI characterInfoText;
	public Animator animator;
	public Button characterButton;

	/// <summary>
	/// Set only by Configure; ShowCharacterInfo reads it, so Configure must have run with non-null
	/// data first.
	/// </summary>
	private CharacterMissionsInfoData data;
	/// <summary>
	/// Set true by PopUpsChainLogic and cleared by the matching event handler; the coroutine polls
	/// them once per frame.
	/// </summary>
	private bool isBackgroundEntryAnimating;
	private bool isCharacterProgressAnimating;
	private bool isLockedToUnlocked;
	#endregion

	/// <summary>
	/// The popup events are static, so a destroyed icon would stay subscribed unless both handlers
	/// are removed here.
	/// </summary>
	void OnDestroy(){
		BackgroundPopUpWindowLogic.OnOpen -= HandleFinishBackgroundPopUpEntryAnim;
		CharacterProgressPopupWindowLogic.OnClose -= HandleCloseCharacterProgressPopUp;
		StopAllCoroutines ();
	}
	/// <summary>
	/// Null data is ignored and the previous state is kept. Resetting both flags also ends any wait
	/// still pending in a running PopUpsChainLogic.
	/// </summary>
	public void Configure(CharacterMissionsInfoData data){
		if (data == null) {
			return;
		}
		isBackgroundEntryAnimating = false;
		isCharacterProgressAnimating = false;
		this.data = data;

		// Loading runs as a coroutine because the scene and portrait atlas may not be ready yet.
		StartCoroutine(LoadData());
			
	}

	public void ShowCharacterInfo(){
		// Looks up the collected record by display name and chapter.
		CollectedMissionInfo collectedMissionInfo = Singleton<DordaTo>.Instance.missionsManager.missionsDataController.GetCollectedMissionInfoForCharacterAndChapter (data.nameToShow, data.chapterName);
		if (collectedMissionInfo == null) {
			Core.Json.PoolCharacterMission poolCharacterMission = Singleton<DordaTo>.Instance.configuration.missionConf.GetPoolCharacterMission (data.nameToShow);
			collectedMissionInfo = new CollectedMissionInfo ();
			collectedMissionInfo.chapterName = data.chapterName;
			collectedMissionInfo.characterName = data.nameToShow;
			collectedMissionInfo.characterPrefabBundle = poolCharacterMission.characterPrefabBundleForProgressPopUp;
			collectedMissionInfo.characterPrefabName = poolCharacterMission.characterPrefabNameForProgressPopUp;
			collectedMissionInfo.characterLevel = poolCharacterMission.chapters[0].levelMissions.Count + 1;
			collectedMissionInfo.targetXP = poolCharacterMission.chapters [0].levelMissions [poolCharacterMission.chapters [0].levelMissions.Count - 1].targetXP;
			collectedMissionInfo.currentXP = collectedMissionInfo.targetXP;
		}

		// Wraps the flag in a reference type so it can travel in the List<object> payload next to
		// the record, as its second element.
		BoolInClass disableSpecialButton = new BoolInClass (true);
		WindowViewConfiguration conf = new WindowViewConfiguration (new System.Collections.Generic.List<object> (){ collectedMissionInfo, disableSpecialButton});
		StartCoroutine(PopUpsChainLogic (conf));
	}
	#region events
	/// <summary>
	/// Clears the wait flag and unsubscribes, so one subscription answers a single open event.
	/// </summary>
	void HandleFinishBackgroundPopUpEntryAnim(){
		isBackgroundEntryAnimating = false;
		BackgroundPopUpWindowLogic.OnOpen -= HandleFinishBackgroundPopUpEntryAnim;
	}

	/// <summary>
	/// The isCollect argument is ignored; only the close itself matters here.
	/// </summary>
	void HandleCloseCharacterProgressPopUp (bool isCollect){
		isCharacterProgressAnimating = false;
		CharacterProgressPopupWindowLogic.OnClose -= HandleCloseCharacterProgressPopUp;
	}
	#endregion

	#region Async methods
	System.Collections.IEnumerator LoadData() {
		// Both loops yield one frame at a time until the scene flag and the atlas are available.
		while (!Singleton<DordaTo>.Instance.sceneManager.IsDroidBayLoaded) {
			yield return null;
		}
		while (Singleton<DroidBayFSM>.Instance.portraitAtlas == null) {
			yield return null;
		}
		if (characterNameText != null) {
			characterNameText.text = data.nameToShow;
		}
		if (characterInfoText != null) {
			characterInfoText.text = data.infoText;
		}
		// An empty icon name skips the assignment and leaves whatever sprite the image already
		// had.
		if (!string.IsNullOrEmpty (data.iconUnlocked)) {
			unlockedIconImage.sprite = Singleton<DroidBayFSM>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas (data.iconUnlocked);
		}
		if (!string.IsNullOrEmpty (data.iconLocked)) {
			lockedIconImage.sprite = Singleton<DroidBayFSM>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas (data.iconLocked);
		}
		if (!string.IsNullOrEmpty (data.iconUnknown)) {
			unknownIconImage.sprite = Singleton<DroidBayFSM>.Instance.portraitAtlas.GetPortraitSpriteFromAtlas (data.iconUnknown);
		}
		// If any of the three images still has no sprite, an error is logged and the whole icon
		// object is destroyed. The remaining setup is then abandoned.
		if (unlockedIconImage.sprite == null || lockedIconImage.sprite == null || unknownIconImage.sprite == null) {
			Debug.LogError ("Faltan imagenes para "+ data.nameToShow);
			Destroy (gameObject);
			yield break;
		}
		// Only UNLOCKED makes the button interactable. Any other state value leaves the image
		// visibility and the button as they were.
		switch (data.state) {
		case CharacterMissionsState.NONE:
			unknownIconImage.gameObject.SetActive (true);
			lockedIconImage.gameObject.SetActive (false);
			unlockedIconImage.gameObject.SetActive (false);
			characterButton.interactable = false;
			break
			;
		case CharacterMissionsState.LOCKED:
			lockedIconImage.gameObject.SetActive (true);
			unknownIconImage.gameObject.SetActive (false);
			unlockedIconImage.gameObject.SetActive (false);
			characterButton.interactable = false;
			break;
		case CharacterMissionsState.UNLOCKED:
			unlockedIconImage.gameObject.SetActive (true);
			unknownIconImage.gameObject.SetActive (false);
			lockedIconImage.gameObject.SetActive (false);
			characterButton.interactable = true;
			break;
		default:
			break;
		}
		yield break;
	}

	System.Collections.IEnumerator PopUpsChainLogic(WindowViewConfiguration conf){
		// Subscribes before navigating so the open event is not missed if it fires during
		// NavigateTo.
		BackgroundPopUpWindowLogic.OnOpen += HandleFinishBackgroundPopUpEntryAnim;
		isBackgroundEntryAnimating = true;
		Singleton<WindowManager>.Instance.NavigateTo (WindowId.BackgroundPopup, null, NavigationActionPriority.ExecuteIfReady);
		while (isBackgroundEntryAnimating) {
			yield return null;
		}
		// Same ordering as above, for the close event of the progress popup.
		CharacterProgressPopupWindowLogic.OnClose += HandleCloseCharacterProgressPopUp;
		isCharacterProgressAnimating = true;
		Singleton<WindowManager>.Instance.NavigateTo (WindowId.CharacterProgressPopup, conf, NavigationActionPriority.ExecuteIfReady);
		while (isCharacterProgressAnimating) {
			yield return null;
		}
		Singleton<WindowManager>.Instance.Back(false, NavigationActionPriority.ExecuteIfReady);

	}
	#endregion
}

/// <summary>
/// Reference wrapper for a single bool; the parameterless constructor yields false.
/// </summary>
public class BoolInClass{
	public bool boolInclass;

	public BoolInClass(){
		boolInclass = false;
	}

	public BoolInClass(bool _boolInClass){
		boolInclass = _boolInClass;
	}
}
