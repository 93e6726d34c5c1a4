/*
 * Toggles a power-up button panel through animator triggers and announces each change through the
 * static OnShowPowerUps and OnHidePowerUps events. The panel closes itself, if open, when a
 * power-up launches or a tile swap animation begins. Awake resets the static active power-up count
 * and subscribes to the static game events. OnDestroy removes those handlers so destroyed
 * instances are no longer called.
 */
using System;
using ObnoNex.PowerUps.Abstract;
using UnityEngine;
using UnityEngine.UI;

public class PowerUpsUiButton : MonoBehaviour
{
    public Animator animator;
    public static event Action OnHidePowerUps;
    public static event Action OnShowPowerUps;
    /// <summary>
    /// Tracks the panel state; changing it only through TogglePowerUpsButtons keeps it in step with
    /// the animator triggers.
    /// </summary>
    private bool isShowing;

    private void Awake()
    {
        isShowing = false;
        CommonPowerUp.activeCommonPowerUps = 0;
        AbstractPowerUp.OnLaunchedPowerUp += HandleOnLaunchedPowerUp;
        AbstractTile.OnTileSwitchAnimBegan += HandleOnTileSwitchAnimBegan;
        Match3Manager.OnLevelUIInitialized += HandleOnGameUiLoaded;
    }

    private void OnDestroy()
    {
        AbstractPowerUp.OnLaunchedPowerUp -= HandleOnLaunchedPowerUp;
        AbstractTile.OnTileSwitchAnimBegan -= HandleOnTileSwitchAnimBegan;
        Match3Manager.OnLevelUIInitialized -= HandleOnGameUiLoaded;
    }

    private void HandleOnLaunchedPowerUp(AbstractPowerUp powerUp)
    {
        if (isShowing)
        {
            TogglePowerUpsButtons();
        }
    }

    private void HandleOnTileSwitchAnimBegan(AbstractTile arg1, AbstractTile arg2)
    {
        if (isShowing)
        {
            TogglePowerUpsButtons();
        }
    }

    private void HandleOnGameUiLoaded()
    {
    }

    public void TogglePowerUpsButtons()
    {
        // The flag flips before acting, so its new value decides whether to show or hide.
        isShowing = isShowing == false;
        if (isShowing)
        {
            DisplayPowerUpsButtons();
        }
        else
        {
            HidePowerUpsButtons();
        }
    }

    private void DisplayPowerUpsButtons()
    {
        animator.SetTrigger("ShowButtons");
        if(OnShowPowerUps != null)
        {
        	OnShowPowerUps();
        }
    }

    private void HidePowerUpsButtons()
    {
        animator.SetTrigger("HideButtons");
        if(OnHidePowerUps != null)
        {
            OnHidePowerUps();
        }
    }
}
