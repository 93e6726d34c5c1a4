/*
 * Hand tutorial step that points at one item of the missions popup. The item list arrives through
 * an event subscribed in Awake. PlayTutorial runs the base step, then listens for the tutorial
 * popup being shown, to unlock map input and lock the camera, and for any mission button push,
 * which stops the popup.
 */
using System;
using UnityEngine;
using ObnoNex.UI.PopUps;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class UIMissionItemTutorialItem : UIHandTutorialItem
{
    #region Public members
    [Header("Mission config")]
    public int missionItemIndex;
    public Vector2 handOffsetPosition;
    #endregion
    #region Private members
    private List<GameObject> missionItems;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();
        MissionsPopupConfigurator.OnConfiguredMissionItems += HandleOnConfiguredMissionItems;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
        MissionButtonController.OnButtonPushed -= HandleOnButtonPushed;
    }

    public override void PlayTutorial()
    {
        base.PlayTutorial();
        Singleton<WindowManager>.Instance.OnWindowShown += HandleOnWindowShown;
        MissionButtonController.OnButtonPushed += HandleOnButtonPushed;
    }

    protected override Vector3 GetTargetViewportPosition()
    {
        // Until the items are configured, or when missionItemIndex falls outside the list, the
        // hand goes to the origin.
        if (missionItems == null || missionItemIndex < 0 || missionItemIndex >= missionItems.Count)
            return Vector3.zero;

        Camera cam = Singleton<WindowManager>.Instance.Canvas.worldCamera;

        GameObject missionItem = missionItems[missionItemIndex];
        if (missionItem == null)
            return Vector3.zero;

        Vector3 missionViewportPosition = cam.WorldToViewportPoint(missionItem.transform.position);
        // Here handOffsetPosition is added in viewport units after conversion; an item at (0.4,
        // 0.6) with offset (0.05, -0.1) gives (0.45, 0.5). The z value comes from this object's
        // transform.
        Vector3 handWorldPosition = new Vector3(missionViewportPosition.x + handOffsetPosition.x, missionViewportPosition.y + handOffsetPosition.y, transform.position.z);

        return handWorldPosition;
    }
    #endregion

    #region Event handlers
    private void HandleOnWindowShown(Window window)
    {
        if (window.WindowId == tutorialPopUpId)
        {
            if (Singleton<WindowManager>.IsInstanceValid)
                Singleton<WindowManager>.Instance.OnWindowShown -= HandleOnWindowShown;

            Singleton<TutorialMapController>.Instance.UnlockInputMap();
            Singleton<TutorialMapController>.Instance.LockCamera(true);
        }
    }

    /// <summary>
    /// Keeps only the latest list, so a later configuration replaces it.
    /// </summary>
    private void HandleOnConfiguredMissionItems(List<GameObject> missionItems)
    {
        this.missionItems = missionItems;
    }

    private void HandleOnButtonPushed(string missionId)
    {
        // Any pushed mission id ends the step, not only the item being pointed at.
        MissionButtonController.OnButtonPushed -= HandleOnButtonPushed;
        StopPopup();
    }
    #endregion

}
