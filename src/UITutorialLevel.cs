/*
 * Shows a tutorial popup much like UITutorialItem, then prepares the next level and starts loading
 * the game scene when destroyed. PlayTutorial waits for WindowManager and for any other popup to
 * exit before navigating to tutorialPopUpId. It passes a positional parameter list: the text, the
 * close flag and two empty item strings. OnDestroy writes chapter, level, difficulty and level
 * data into BlackBoard, saves the current map, stops the listed audio events and hands off to
 * levelLoader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using Core.Json.Levels;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using ObnoNex.DroidBay;
using ObnoNex.UI.Windows;
using UnityEngine;

public class UITutorialLevel : AbstractTutorialItem
{


    #region Editor fields

    public String text;

    public String audioVO;

    [Header("Level")]
    public String chapter;
    public String lastMapLoaded;
    public Int32 levelNumber;
    public BlackBoard.DifficultEnum difficulty;

    public WindowId tutorialPopUpId;
    
    public UITutorialLevelLoader levelLoader;

    /// <summary>
    /// Names of audio events sent a STOP when this item is destroyed. A null or empty array sends
    /// none.
    /// </summary>
    public String[] stopAudioEvent;

    public float autoCloseTime = -1;
    public bool allowUserToClose = true;

    #endregion

    #region Private variables

    private bool tutorialFinished;

    private bool waitingForOtherPopup;

    private float audioDelay = 0.5f;

    #endregion

    #region Default monoBehaviour

    protected override void OnDestroy()
    {
        base.OnDestroy();

        StopAllCoroutines();

        if (Singleton<WindowManager>.IsInstanceValid)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }

        if (Singleton<BlackBoard>.IsInstanceValid)
        {
            Singleton<BlackBoard>.Instance.chapterName = chapter;
            Singleton<BlackBoard>.Instance.LevelNumber = levelNumber;
            // The start node number comes from the progression configuration for this chapter.
            Singleton<BlackBoard>.Instance.LevelNumberToStart = Singleton<DordaTo>.Instance.configuration.progression.GetNodeNumberToStart(chapter);
            Singleton<DordaTo>.Instance.memoryCard.user.SetCurrentMap(lastMapLoaded);
            Singleton<DordaTo>.Instance.SaveGame();

            Singleton<BlackBoard>.Instance.difficulty = difficulty;
            // GetCoreMemory receives levelNumber - 1, so levelNumber 1 reads entry 0.
            Singleton<BlackBoard>.Instance.Level = LevelDataController.GetCoreMemory(Singleton<DordaTo>.Instance.gameLevels, this.chapter, this.levelNumber - 1);

            // GAME sound assets are force-reloaded only for this one chapter at level 1.
            if (chapter.Equals("Jakku Level 0") && levelNumber.Equals(1))
            {
                Singleton<DroidBayFSM>.Instance.ForceReloadSoundAssets(SoundLocationType.GAME, null);
            }
        }

        if (stopAudioEvent != null && stopAudioEvent.Length > 0)
        {
            foreach (var evt in stopAudioEvent)
            {
                AudioEventsBroadcaster.SendAudioEvent(evt, MasterSoundManager.EventOption.STOP, null);
            }
        }

        // Called whether or not BlackBoard was valid, so levelLoader has to be assigned.
        levelLoader.LoadSceneDelayed();
    }

    #endregion

    #region Methods

    public override void PlayTutorial()
    {
        Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

        // There is no waitForOtherPopUp option here: any other current popup makes it wait.
        if (Singleton<WindowManager>.Instance.CurrentPopup != null && 
            Singleton<WindowManager>.Instance.CurrentPopup.WindowId != tutorialPopUpId)
        {
            waitingForOtherPopup = true;
        }

        StartCoroutine(LogicChain());
    }

    public override void StopTutorial()
    {
        base.StopTutorial();

        StopPopup();
    }

    public override Boolean IsPlayingTutorial()
    {
        return !tutorialFinished;
    }

    /// <summary>
    /// Unlike UITutorialItem, this coroutine does no map locking.
    /// </summary>
    private IEnumerator LogicChain()
    {
        while (!Singleton<WindowManager>.Instance.Initialized)
        {
            yield return new WaitForEndOfFrame();
        }

        while (waitingForOtherPopup)
        {
            yield return new WaitForEndOfFrame();
        }

        LaunchInformativePopUp();

        if (autoCloseTime > 0)
        {
            yield return new WaitForSeconds(autoCloseTime);
            StopPopup();
        }
    }

    /// <summary>
    /// Virtual so subclasses can change the parameters. The entries are positional: the text,
    /// whether the user may close, then two empty strings in the item slot.
    /// </summary>
    protected virtual void LaunchInformativePopUp()
    {
        List<System.Object> parameters = new List<System.Object>();
        parameters.Add(this.text);
        parameters.Add(this.allowUserToClose);
        parameters.Add(new String[] { String.Empty, String.Empty});

        if (!string.IsNullOrEmpty(this.audioVO))
            Singleton<DordaTo>.Instance.c3POAudiosManager.PlayVO(this.audioVO, audioDelay);

        WindowViewConfiguration configuration = new WindowViewConfiguration(parameters);

        // Uses ExecuteIfReady, whereas UITutorialItem uses ExecuteWhenReady.
        Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, configuration, NavigationActionPriority.ExecuteIfReady);
    }

    /// <summary>
    /// Closes only when this item's popup is current and its window logic already exists. Otherwise
    /// the call does nothing and is not retried.
    /// </summary>
    private void StopPopup()
    {
        if (Singleton<WindowManager>.Instance.CurrentPopup != null && 
            Singleton<WindowManager>.Instance.CurrentPopup.WindowId == tutorialPopUpId)
        {
            if (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic != null)
            {
                (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();
            }
        }
    }

    #endregion

    #region EventHandlers

    /// <summary>
    /// Own popup exit marks the tutorial finished. Any other window's exit releases the wait in
    /// LogicChain.
    /// </summary>
    private void HandleWindowAnimationEnd(Window window, GUIAnimationContext animation)
    {
        if (window.WindowId == tutorialPopUpId)
        {
            if (animation == GUIAnimationContext.Exit)
            {
                if (Singleton<WindowManager>.IsInstanceValid)
                {
                    Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
                }

                tutorialFinished = true;
            }
        }
        else
        {
            if (animation == GUIAnimationContext.Exit)
            {
                waitingForOtherPopup = false;
            }
        }
    }

    #endregion
}
