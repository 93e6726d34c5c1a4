/*
 * Requests its behaviour's action once, when the board is first shown, and holds tile-swap input
 * off until that action finishes. A coroutine started in Awake waits for the game scene and the
 * tile switch input to exist. It then disables input with this controller as the key, and the
 * finish handler re-enables it with the same key.
 */
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public class ActOnShowBoardActionController : AbstractActionController 
{
    protected override void Awake() 
    {
        base.Awake();

        Match3Logic.OnShowBoard += HandleOnShowBoard;
        AbstractBaseBehaviour.OnActionFinished += HandleOnActionFinished;

        StartCoroutine(DisableInputWhenManagerIsReady());
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();

        Match3Logic.OnShowBoard -= HandleOnShowBoard;
        AbstractBaseBehaviour.OnActionFinished -= HandleOnActionFinished;

        StopAllCoroutines();
    }

    public override void Enable() 
    {
        if (isEnabled) return;
        base.Enable();
        isEnabled = true;
    }

    public override void Disable() 
    {
        if (!isEnabled) return;
        base.Disable();
        isEnabled = false;
    }

    public override DestroyTilesPair GetTilePairIfExists() 
    {
        return null;
    }

    void HandleOnShowBoard(float arg1, float arg2) 
    {
        ManageAction();
        // Unsubscribing here makes the request fire only on the first board show.
        Match3Logic.OnShowBoard -= HandleOnShowBoard;
    }

    void HandleOnActionFinished(AbstractBaseBehaviour _baseBehaviour) 
    {
        if (_baseBehaviour == baseBehaviour) Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
    }

    private IEnumerator DisableInputWhenManagerIsReady() 
    {
        // Polls each frame; both the scene load flag and the input reference must be ready before
        // input can be locked.
        while (!Singleton<DordaTo>.Instance.sceneManager.IsGameLoaded || Singleton<Match3Manager>.Instance.tileSwitchInput == null) {
            yield return null;
        }
        Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
        yield return null;
    }
}
