/*
 * Subscribes to the static level-button click event for the object's lifetime and routes each
 * clicked level number to ManageLevelButtonClicked, whose body is empty. Helpers keep per-level
 * counts in PlayerPrefs and fetch the analytics controller from the app singleton.
 * levelsButtonSteps holds serialized pairs of level number and count.
 */
using ObnoNex.AppManager;
using ObnoNex.Maps.Bases.Abstract;
using UnityEngine;

public class MapFTUEAnalyticsController : MonoBehaviour {

    private const string PP_ROOT_LEVEL_BUTTON_PUSHED_TIMES = "FTUELevelButtonPushedTimes";

    public FTUEStepIdByLevelNumber[] levelsButtonSteps;

    private void Awake() {
        AbstractLevelButton.OnButtonClicked += this.HandleOnButtonClicked;
    }

    private void OnDestroy() {
        AbstractLevelButton.OnButtonClicked -= this.HandleOnButtonClicked;
    }

    private void HandleOnButtonClicked(int levelNumber) {
        this.ManageLevelButtonClicked(levelNumber);
    }

    private void ManageLevelButtonClicked(int levelNumber) {

       
    }

    private int GetLevelButtonPushedTimes(int levelNumber) {
        // PlayerPrefs returns 0 when the key was never saved.
        return PlayerPrefs.GetInt(this.GetParamName(levelNumber));
    }

    private void SaveLevelButtonPushedTimes(int levelNumber, int times) {
        PlayerPrefs.SetInt(this.GetParamName(levelNumber), times);
    }

    private string GetParamName(int levelNumber) {
        // E.g. level 3 gives the key "FTUELevelButtonPushedTimes_3".
        return PP_ROOT_LEVEL_BUTTON_PUSHED_TIMES + "_" + levelNumber.ToString();
    }

    private AnalyticsWrapperController GetAnalyticsController() {
        return ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.analyticsController;
    }

}
