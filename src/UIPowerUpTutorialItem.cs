/*
 * Hand tutorial step that points at a power-up button in the game UI. PlayTutorial can activate
 * every power-up, then either makes the chosen one free of charges or sets its charge count, each
 * with a glow animation. It then starts a coroutine that waits for the game UI panel event before
 * running the base hand tutorial.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using System.Collections.Generic;
using System.Collections;
using ObnoNex.UI.PopUps;
using ObnoNex.PowerUps.Abstract;

public class UIPowerUpTutorialItem : UIHandTutorialItem
{
    #region Public members
    public int powerUp = 0;
    public bool activateAllPowerUps = true;
    public TutorialPowerUpUseMode useMode = TutorialPowerUpUseMode.INFINITE;
    public int powerUpQuantity = 1;
    #endregion

    #region Private members
    private bool showingBottomPanel;
    private int powerUpIndex;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();

        // Converts one-based to zero-based: powerUp 2 gives index 1, and the default 0 gives -1.
        powerUpIndex = powerUp - 1;
        // The player cannot dismiss this tutorial popup.
        allowUserToClose = false;
        GameUiController.OnGameUIPanelShowed += HandleOnBottomPanelShowed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameUiController.OnGameUIPanelShowed -= HandleOnBottomPanelShowed;
    }

    public override void PlayTutorial()
    {
        if (activateAllPowerUps)
        {
            Singleton<TutorialGameUIController>.Instance.ActivateAllPowerUps();
        }
        // Any other mode leaves the charges as they are.
        switch (useMode)
        {
            case TutorialPowerUpUseMode.INFINITE:
                PowerUpWontUseChargesThisLevel();
                break;
            case TutorialPowerUpUseMode.SET_QUANTITY:
                SetPowerUpQuantity();
                break;
            default:
                break;
        }

        // Charges are changed before the wait, so they take effect before the panel appears.
        StartCoroutine(LogicChain());
    }

    protected override Vector3 GetTargetViewportPosition()
    {
        Vector3 powerWorldPosition = Vector3.zero;

        Camera cam = Singleton<SWGame>.Instance.UI.uiCamera;

        GameObject powerUpGameObject = Singleton<SWGame>.Instance.UI.GetPowerUpGameObject(powerUpIndex);
        if (powerUpGameObject == null)
            return powerWorldPosition;

        return cam.WorldToViewportPoint(powerUpGameObject.transform.position);
    }
    #endregion

    #region Chaining methods
    private IEnumerator LogicChain()
    {
        /* Wait until the bottom panel is showed */
        while (!showingBottomPanel)
        {
            // The flag is set only by the event, so a panel shown before Awake subscribed is never
            // seen here.
            yield return null;
        }


        UICommands();
    }
    #endregion

    #region Service methods
    private void PowerUpWontUseChargesThisLevel()
    {
        GameObject powerUp = Singleton<SWGame>.Instance.UI.GetPowerUpGameObject(powerUpIndex);
        // Assumes the power-up object exists and carries a CommonPowerUp.
        powerUp.GetComponent<CommonPowerUp>().ActivateInfiniteMode();
        // In infinite mode -1 is passed as the glow count, where SetPowerUpQuantity passes the
        // quantity.
        Singleton<SWGame>.Instance.UI.PlayPowerUpGlowAnimation(powerUpIndex, -1);
    }

    private void SetPowerUpQuantity()
    {
        GameObject powerUp = Singleton<SWGame>.Instance.UI.GetPowerUpGameObject(powerUpIndex);
        powerUp.GetComponent<CommonPowerUp>().SetQuantity(powerUpQuantity);
        Singleton<SWGame>.Instance.UI.PlayPowerUpGlowAnimation(powerUpIndex, powerUpQuantity);
    }
    #endregion

    #region Event handlers
    private void HandleOnBottomPanelShowed()
    {
        showingBottomPanel = true;
    }
    #endregion

    #region Command methods
    private void UICommands()
    {
        base.PlayTutorial();
    }
    #endregion
}
