/*
 * Shows a tutorial popup through WindowManager and reports itself as playing until that popup's
 * exit animation ends. PlayTutorial subscribes to window animation events and notes whether
 * another popup is open. It then runs a coroutine that waits for WindowManager to initialise and
 * for that other popup to exit, and finally navigates to tutorialPopUpId with a
 * UITutorialViewConfiguration. StopTutorial or autoCloseTime close the popup through
 * TutorialPanelWindowLogic.Continue. When manageInputLocking is set, the map is locked during the
 * wait and unlocked before showing and on closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.PopUps;
using ObnoNex.UI.Windows;
using UnityEngine;


public class UITutorialItem : AbstractTutorialItem
{
    #region Editor fields

    [Header("UI base config")]
    public String text;

    public String audioVO;

    public WindowId tutorialPopUpId;
    
    [Header("Item config")]

    public String itemNameToShow;
    public String itembundle;

    /// <summary>
    /// Seconds before the popup closes automatically. 0 or below disables this.
    /// </summary>
    public float autoCloseTime = -1;
    public bool allowUserToClose = true;
    /// <summary>
    /// When set, the popup is deferred while a different popup is current.
    /// </summary>
    public bool waitForOtherPopUp = true;

    [Header("Tutorial button config")]

    public bool activateTutorialButtonOnInit;
    
    public String tutorialButtonId;
    
    public int tutorialButtonIdIndex;

    public bool tutorialButtonIgnoreButtonAction;

    public Boolean tutorialButton_HasHandHelper = false;

    public Vector2 tutorialButton_HandOffsetPosition = Vector2.one;

    public float tutorialButton_HandRotation = 0;

    #endregion
    #region Private variables

    /// <summary>
    /// Set only by the exit animation of this item's own popup. IsPlayingTutorial returns its
    /// inverse, so the item counts as playing from creation until then.
    /// </summary>
    private bool tutorialFinished;

    /// <summary>
    /// Cleared by the exit animation of any other window, not necessarily the one that was open.
    /// </summary>
    private bool waitingForOtherPopup;

    public bool manageInputLocking = true;

    protected float audioDelay = 0.5f;

    #endregion


    #region Default monoBehaviour

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Stops LogicChain and CloseWhenWindowReady so neither resumes after this object is
        // destroyed.
        StopAllCoroutines();

        if (Singleton<WindowManager>.IsInstanceValid)
        {
            Singleton<WindowManager>.Instance.OnWindowAnimationEnd -= HandleWindowAnimationEnd;
        }

        if(Singleton<TutorialMapController>.IsInstanceValid)
        {
            // UnlockMap(true) is called here whatever manageInputLocking is set to.
            Singleton<TutorialMapController>.Instance.UnlockMap(true);
        }
    }

    #endregion 

    #region Methods

    public override void PlayTutorial()
    {
        ExecuteLogicChain();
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

    protected void ExecuteLogicChain()
    {
        // Subscribed before the coroutine starts, so an exit animation during the wait is still
        // seen.
        Singleton<WindowManager>.Instance.OnWindowAnimationEnd += HandleWindowAnimationEnd;

        // Only a popup other than tutorialPopUpId causes a wait. If this item's own popup is
        // already current, it shows without waiting.
        if (this.waitForOtherPopUp && Singleton<WindowManager>.Instance.CurrentPopup != null && 
            Singleton<WindowManager>.Instance.CurrentPopup.WindowId != tutorialPopUpId)
        {
            waitingForOtherPopup = true;
        }

        StartCoroutine(LogicChain());
    }

    private IEnumerator LogicChain()
    {
        if (manageInputLocking)
        {
            Singleton<TutorialMapController>.Instance.LockMap();
        }

        while (!Singleton<WindowManager>.Instance.Initialized)
        {
            yield return new WaitForEndOfFrame();
        }

        while (waitingForOtherPopup)
        {
            yield return new WaitForEndOfFrame();
        }

        if(manageInputLocking)
        {
            Singleton<TutorialMapController>.Instance.UnlockMap(false);
        }

        LaunchInformativePopUp();

        // With the default autoCloseTime of -1 the coroutine ends here, and closing is left to the
        // user or to StopTutorial.
        if (autoCloseTime > 0)
        {
            yield return new WaitForSeconds(autoCloseTime);
            Debug.LogError("StopPopUp");
            StopPopup();
        }
    }

    protected void LaunchInformativePopUp()
    {
        UITutorialViewConfiguration viewController = GeneratePopupInfo();

        List<System.Object> parameters = new List<System.Object>();
        parameters.Add(viewController);

        if (!string.IsNullOrEmpty(this.audioVO))
            Singleton<DordaTo>.Instance.c3POAudiosManager.PlayVO(this.audioVO, audioDelay);

        WindowViewConfiguration configuration = new WindowViewConfiguration(parameters);

        // Uses ExecuteWhenReady, whereas UITutorialLevel uses ExecuteIfReady.
        Singleton<WindowManager>.Instance.NavigateTo(tutorialPopUpId, configuration, NavigationActionPriority.ExecuteWhenReady);
    }

    /// <summary>
    /// Virtual so subclasses can extend the view configuration. The tutorial-button settings are
    /// copied only when tutorialButtonId is non-empty; otherwise those fields keep their defaults.
    /// </summary>
    protected virtual UITutorialViewConfiguration GeneratePopupInfo()
    {
        UITutorialViewConfiguration viewController = new UITutorialViewConfiguration();

        viewController.text = text;

        viewController.hasContinueButton = allowUserToClose;

        // Two-element array holding the item name and then the bundle, each as set in the
        // inspector.
        viewController.itemBundle = new String[] { this.itemNameToShow, this.itembundle };

        if (!String.IsNullOrEmpty(tutorialButtonId))
        {
            viewController.activateTutorialButtonOnInit = this.activateTutorialButtonOnInit;
            viewController.tutorialButtonId = tutorialButtonId;
            viewController.tutorialButtonIdIndex = tutorialButtonIdIndex;
            viewController.tutorialButtonIgnoreButtonAction = tutorialButtonIgnoreButtonAction;
            viewController.tutorialButton_hasHandHelper = tutorialButton_HasHandHelper;
            viewController.tutorialButton_handOffsetPosition = tutorialButton_HandOffsetPosition;
            viewController.tutorialButton_handRotation = tutorialButton_HandRotation;
        }

        return viewController;
    }

    /// <summary>
    /// Acts only when the current popup is this item's popup; otherwise nothing happens. If its
    /// window logic is not attached yet, closing is deferred to CloseWhenWindowReady.
    /// </summary>
    protected void StopPopup()
    {
        if (Singleton<WindowManager>.Instance.CurrentPopup != null && 
            Singleton<WindowManager>.Instance.CurrentPopup.WindowId == tutorialPopUpId)
        {
            if (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic != null)
            {
                (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();

                if(manageInputLocking)
                {
                    Singleton<TutorialMapController>.Instance.UnlockMap(true);
                }
            }
            else
            {
                StartCoroutine(CloseWhenWindowReady());
            }
        }
    }

    /// <summary>
    /// Polls once per frame until the current popup's WindowLogic exists, then continues it and
    /// unlocks the map. CurrentPopup is read again on each frame.
    /// </summary>
    private IEnumerator CloseWhenWindowReady()
    {
        while (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic == null)
        {
            yield return null;
        }
        (Singleton<WindowManager>.Instance.CurrentPopup.WindowLogic as TutorialPanelWindowLogic).Continue();

        if(manageInputLocking)
        {
            Singleton<TutorialMapController>.Instance.UnlockMap(true);
        }
    }

    #endregion

    #region EventHandlers

    /// <summary>
    /// The exit of this item's popup ends the tutorial and detaches the handler. The exit of any
    /// other window releases the wait in LogicChain. Non-exit animations are ignored.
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
