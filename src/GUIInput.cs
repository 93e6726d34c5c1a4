/*
 * Abstract Unity component that requires a Button and routes both its clicks and, for back or
 * pause buttons, the Escape key into InputManager.RegisterInput. RegisterInput then calls the
 * subclass's Action only if input is unlocked and every restriction passes. Awake caches the
 * Button and the back-button flag, and OnEnable and OnDisable add and remove the click listener.
 * Start replaces the restrictions list, so subclasses must call base.Start before they add their
 * own restrictions.
 */
using System;
using System.Collections.Generic;
using DebugTools;
using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.AppManager;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public abstract class GUIInput : MonoBehaviour {

    private Button button;
    public List<InputManager.InputRestriction> restrictions;

    public bool isBackButton;

    public bool isPauseButton;

    private bool checkBack = false;

    public void Awake()
    {
        this.button = gameObject.GetComponent<Button>();
        if (this.button == null)
        {
            Debugger.LogError("Button component not found in gameobject:" + this.gameObject.name);
        }

        if(isBackButton)
        {
            // The flag is copied once in Awake, so changing isBackButton later does not change how
            // Escape is handled.
            checkBack = true;
        }
    }

    public virtual void Start()
    {
        // Assigning a new list discards any restrictions that were set before Start.
        restrictions = new List<InputManager.InputRestriction>();
    }

    

    public void OnEnable()
    {
        button.onClick.AddListener(OnClick);
    }

    public void OnDisable()
    {
        // Removing the listener in OnDisable stops a disable and re-enable cycle from registering
        // OnClick twice.
        button.onClick.RemoveListener(OnClick);
    }

    private void OnClick()
    {
        InputManager.Instance.RegisterInput(this);
    }


    /// <summary>
    /// Escape is acted on only while the window manager is valid, initialized and ready, and only
    /// while this button is interactable.
    /// </summary>
    private void Update()
    {
        //Check back button
        if (checkBack && Input.GetKeyDown(KeyCode.Escape) && WindowManager.IsInstanceValid && WindowManager.Instance.Initialized && WindowManager.Instance.IsReady && button.interactable)
        {
            // Back buttons that are not pause buttons follow the window rules below. Pause buttons
            // react only while the match-3 state machine is in its playing state.
            if (! isPauseButton)
            {
                // With the droid bay loaded, no map and no popup open, Escape opens the quit
                // dialog instead of running this button's action.
                if (DordaTo.Instance.sceneManager.IsDroidBayLoaded && !DordaTo.Instance.sceneManager.IsMapLoaded && WindowManager.Instance.CurrentPopup == null)
                {
                    WindowManager.Instance.NavigateTo(WindowId.DialogPopup,
                        new WindowViewConfiguration(WindowContext.Dialog_QuitApp, new List<object>()),
                        NavigationActionPriority.ExecuteWhenReady);
                }
                else if (WindowManager.Instance.CurrentPopup != null)
                {
                    if (WindowManager.Instance.CurrentPopup.WindowId == WindowId.DialogPopup &&
                        WindowManager.Instance.CurrentPopup.WindowViewConfigurator.Configuration.Context ==
                        WindowContext.Dialog_QuitApp)
                    {
                        // Pressing Escape again while the quit dialog is open closes that dialog.
                        WindowManager.Instance.ClosePopup(WindowId.DialogPopup, NavigationActionPriority.ExecuteIfReady);
                    }
                    else
                    {
                        // Only a button inside the current popup acts, so back buttons in the
                        // window behind a popup ignore Escape.
                        if (gameObject.transform.IsChildOf(WindowManager.Instance.CurrentPopup.GameObject.transform))
                        {
                            InputManager.Instance.RegisterInput(this);
                        }
                    }
                }
                else
                {
                    // With no popup open, only buttons under the current window respond to Escape.
                    if (gameObject.transform.IsChildOf(WindowManager.Instance.CurrentWindow.GameObject.transform))
                    {
                        InputManager.Instance.RegisterInput(this);
                    }
                }

            }
            else if(Match3Manager.IsInstanceValid && Match3Manager.Instance.logic.fsm.GetCurrentState() == Match3Manager.Instance.logic.playingGameState)
            {
                InputManager.Instance.RegisterInput(this);
            }

            
        }

    }

    

    /// <summary>
    /// InputManager calls this only after the lock and restriction checks pass.
    /// </summary>
    public abstract void Action();
}
