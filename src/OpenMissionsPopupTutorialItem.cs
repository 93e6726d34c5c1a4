/*
 * Opens the missions popup as a tutorial step, but only when the current window's logic is a
 * DroidBayWindowLogic that is not already showing that popup. The popup is adjusted once its
 * mission items are configured, and the step finishes once the panel reports that it opened.
 * PlayTutorial subscribes both static handlers before asking the missions manager to show the
 * popup, so events raised during that call are heard. Each handler unsubscribes itself on its
 * first call, and OnDestroy removes both in case they never fired.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using UnityEngine;

public class OpenMissionsPopupTutorialItem : AbstractTutorialItem
{
    /// <summary>
    /// These mission ids are passed as both arguments of ShowMissionsPopup. Once the panel opens,
    /// they are also given entry animations.
    /// </summary>
    [Header("Open config")]
    public List<string> missionIdsToShow;

    /// <summary>
    /// After the popup configures its items, each id here is passed to HideMission. A null or empty
    /// list skips hiding.
    /// </summary>
    public List<string> hiddenMissionIds;

    /// <summary>
    /// After configuration, each id here is passed to DisableCollectRewardMission. A null or empty
    /// list skips this.
    /// </summary>
    public List<string> disableCollectRewardMissionIds;

    /// <summary>
    /// Set when the panel opens. It is also set at once when no droid bay window is found or the
    /// missions popup is already showing. IsPlayingTutorial returns its negation.
    /// </summary>
    private bool finishedTutorial;

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Removing a delegate that was already removed is a no-op in C#, so both handlers are
        // removed unconditionally.
        MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
        MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
    }

    public override void PlayTutorial()
    {
        DroidBayWindowLogic droidBayUI = GetDroidBayUI();

        // If the popup cannot be opened from here, the step is marked finished at once rather than
        // waiting on the popup events.
        if (droidBayUI != null && !droidBayUI.ShowingMissionsPopup)
        {
            MissionsPopupWindowLogic.OnOpenMissionsPanel += HandleOnOpenMissionsPanel;
            MissionsPopupConfigurator.OnConfiguredMissionItems += HandleOnConfiguredMissionItems;
            Singleton<DordaTo>.Instance.missionsManager.ShowMissionsPopup(missionIdsToShow, missionIdsToShow);
        }
        else
        {
            finishedTutorial = true;
        }

        // The map is locked in both branches. In this class the only unlock is in
        // HandleOnOpenMissionsPanel.
        Singleton<TutorialMapController>.Instance.LockMap();
    }

    public override bool IsPlayingTutorial()
    {
        return !finishedTutorial;
    }

    /// <summary>
    /// Runs on the first configured-items event and then unsubscribes. Missions are hidden before
    /// their reward collection is disabled, and both look up missions by id through the current
    /// popup's logic.
    /// </summary>
    private void HandleOnConfiguredMissionItems(List<GameObject> missionItems)
    {
        MissionsPopupConfigurator.OnConfiguredMissionItems -= HandleOnConfiguredMissionItems;
        HideMissions();
        DisableCollectRewardMissions();
    }

    /// <summary>
    /// Runs on the first open-panel event and unsubscribes. It unlocks the map before starting the
    /// animations and marking the step finished.
    /// </summary>
    private void HandleOnOpenMissionsPanel()
    {
        MissionsPopupWindowLogic.OnOpenMissionsPanel -= HandleOnOpenMissionsPanel;
        Singleton<TutorialMapController>.Instance.UnlockMap(false);
        ExecuteEntryAnimations(missionIdsToShow);
        finishedTutorial = true;
    }

    /// <summary>
    /// Does nothing if the list is null or empty, or if the current popup's logic is not a
    /// MissionsPopupWindowLogic. HideMissions and DisableCollectRewardMissions use the same guards.
    /// </summary>
    private void ExecuteEntryAnimations(List<string> missionIds)
    {
        if (missionIds != null && missionIds.Count > 0)
        {
            // The as-cast yields null when the current popup belongs to another kind of window,
            // and the next check returns in that case.
            MissionsPopupWindowLogic missionsWindowLogic = Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as MissionsPopupWindowLogic;

            if (missionsWindowLogic == null)
            {
                return;
            }

            missionsWindowLogic.ExecuteEntryAnimationForMissions(missionIds);
        }
    }

    private void HideMissions()
    {
        if (hiddenMissionIds != null && hiddenMissionIds.Count > 0)
        {
            MissionsPopupWindowLogic missionsWindowLogic = Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as MissionsPopupWindowLogic;

            if (missionsWindowLogic == null)
            {
                return;
            }

            for (int index = 0; index < hiddenMissionIds.Count; index++)
            {
                missionsWindowLogic.HideMission(hiddenMissionIds[index]);
            }
        }
    }

    private void DisableCollectRewardMissions()
    {
        if (disableCollectRewardMissionIds != null && disableCollectRewardMissionIds.Count > 0)
        {
            MissionsPopupWindowLogic missionsWindowLogic = Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as MissionsPopupWindowLogic;

            if (missionsWindowLogic == null)
            {
                return;
            }

            for (int index = 0; index < disableCollectRewardMissionIds.Count; index++)
            {
                missionsWindowLogic.DisableCollectRewardMission(disableCollectRewardMissionIds[index]);
            }
        }
    }

    /// <summary>
    /// Returns null when the window manager singleton is invalid, there is no current window, or
    /// that window has no logic. The as-cast also gives null for any other logic type, so the null
    /// check in PlayTutorial covers all four cases.
    /// </summary>
    private DroidBayWindowLogic GetDroidBayUI()
    {
        if (!Singleton<WindowManager>.IsInstanceValid
            || Singleton<WindowManager>.Instance.CurrentWindow == null
            || Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic == null)
        {
            return null;
        }

        return Singleton<WindowManager>.Instance.CurrentWindow.WindowLogic as DroidBayWindowLogic;
    }
}
