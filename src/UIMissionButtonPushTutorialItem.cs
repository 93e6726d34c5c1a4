/*
 * Hand tutorial step on the droid bay window that points at its missions button and shows a
 * character popup. PlayTutorial runs the base step, then listens for two events: when the tutorial
 * popup appears, map input is unlocked and the camera locked, and when the missions panel opens,
 * the popup is stopped. Each handler unsubscribes itself, and OnDestroy removes both in case
 * neither fired.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;

public class UIMissionButtonPushTutorialItem : UIHandTutorialItem
{
    #region Public members
    public string characterBundle;
    public string characterPrefabName;
    public Vector2 handOffsetPosition;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Singleton<WindowManager>.IsInstanceValid)
            Singleton<WindowManager>.Instance.OnWindowShown -= HandleOnWindowShown;
        DroidBayWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
    }

    public override void PlayTutorial()
    {
        base.PlayTutorial();
        Singleton<WindowManager>.Instance.OnWindowShown += HandleOnWindowShown;
        DroidBayWindowLogic.OnOpenMissionsPanel += HandleOnOpenMissionsPanel;
    }

    protected override Vector3 GetTargetViewportPosition()
    {
        Camera cam = Singleton<WindowManager>.Instance.Canvas.worldCamera;

        // Assumes the current window is the droid bay window, whose missions button is the hand
        // target.
        GameObject missionsButton = (Singleton<WindowManager>.Instance.CurrentWindow.WindowViewConfigurator as DroidBayWindow).missionsButton;
        if (missionsButton == null)
            return Vector3.zero;

        Vector3 position = missionsButton.transform.position;
        // Takes z from this object rather than from the button.
        Vector3 actionWorldPosition = new Vector3(position.x + handOffsetPosition.x, position.y + handOffsetPosition.y, transform.position.z);
        Vector3 goalScreenPosition = cam.WorldToViewportPoint(actionWorldPosition);

        return goalScreenPosition;
    }
    #endregion

    #region Service methods
    protected override UITutorialViewConfiguration GeneratePopupInfo()
    {
        UITutorialViewConfiguration baseConfig = base.GeneratePopupInfo();

        return new CharacterTutorialViewConfiguration(baseConfig)
        {
            characterBundle = characterBundle,
            characterPrefabName = characterPrefabName
        };
    }
    #endregion

    #region Event handlers
    private void HandleOnWindowShown(Window window)
    {
        // Other windows are ignored, and the handler stays subscribed until the tutorial popup
        // itself is shown.
        if (window.WindowId == tutorialPopUpId)
        {
            if (Singleton<WindowManager>.IsInstanceValid)
                Singleton<WindowManager>.Instance.OnWindowShown -= HandleOnWindowShown;

            Singleton<TutorialMapController>.Instance.UnlockInputMap();
            Singleton<TutorialMapController>.Instance.LockCamera(true);
        }
    }

    private void HandleOnOpenMissionsPanel()
    {
        DroidBayWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
        // Opening the missions panel closes the tutorial popup through the base StopPopup.
        StopPopup();
    }
    #endregion

}
