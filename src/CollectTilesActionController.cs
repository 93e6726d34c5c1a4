/*
 * Counts collected tiles of one kind toward a target and requests the behaviour's action each time
 * the target is reached. While enabled, it follows tiles flying to its own UI counter panel:
 * launches raise a travelling count, and arrivals lower it and add the tile value to
 * tilePair.current. While disabled, it sums the values of destroyed tiles matching the pair
 * directly and folds that sum in on re-enable. Once current reaches number, it locks the lose
 * condition and waits until no tiles are travelling. It then calls ManageAction, which subtracts
 * the target; the lock is released when the character reports done.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public class CollectTilesActionController : AbstractActionController {
    /// <summary>
    /// Static registry of live instances, added in Awake and removed in OnDestroy.
    /// </summary>
    public static List<CollectTilesActionController> allCollectTilesActionController = new List<CollectTilesActionController>();
    public DestroyTilesPair tilePair;

    AbstractBaseBehaviour behaviour;

    bool isDoingAction;

    /// <summary>
    /// Tiles launched toward this panel that have not arrived yet; the action waits for this count
    /// to reach zero.
    /// </summary>
    int travellingTilesCount;

    SendSpecificTileToUI collectSendSpecificTileToUI;

    bool isInternalCountEnabled;
    /// <summary>
    /// Sum of matching tile values destroyed while the UI counter is off; reset to zero each time
    /// direct counting starts.
    /// </summary>
    int internalDirectCounter;

    /// <summary>
    /// Keeps a second wait coroutine from starting while one is pending; cleared when the coroutine
    /// ends.
    /// </summary>
    bool hasAskedForAction;

    protected override void Awake() 
    {
        base.Awake();
        behaviour = GetComponent<AbstractBaseBehaviour>();
        travellingTilesCount = 0;
        isInternalCountEnabled = false;
        internalDirectCounter = 0;
        hasAskedForAction = false;
        CharacterBehaviour.OnCharacterDone += HandleOnCharacterDone;
        UICounterPanelConfigurator.OnUICounterPanelCreated += HandleOnUICounterPanelCreated;
        allCollectTilesActionController.Add(this);
    }

    protected override void OnDestroy() 
    {
        base.OnDestroy();

        SendSpecificTileToUI.OnSpecificTileLaunchedToUI -= HandleOnSpecificTileLaunchedToUI;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
        CharacterBehaviour.OnCharacterDone -= HandleOnCharacterDone;
        UICounterPanelConfigurator.OnUICounterPanelCreated -= HandleOnUICounterPanelCreated;
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        allCollectTilesActionController.Remove(this);

        StopAllCoroutines();
    }

    public override void ResetCounterData()
    {
        base.ResetCounterData();
        tilePair.current = 0;
    }

    void HandleOnSpecificTileLaunchedToUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile) {
        if (collectSendSpecificTileToUI != sendSpecificTileToUI) return;
        travellingTilesCount++;
    }

    void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile) {
        if (collectSendSpecificTileToUI != sendSpecificTileToUI) return;
        travellingTilesCount--;
        // Example: with number 10 and current 8, a tile of value 3 arrives, so current becomes 11,
        // meets the target, and an action is scheduled.
        tilePair.current += tile.TileValue;
        if (tilePair.current >= tilePair.number && !hasAskedForAction && !isDoingAction) {
            hasAskedForAction = true;
            // Holding the lose lock keeps the level from being lost while the action is pending;
            // HandleOnCharacterDone releases it.
            Singleton<Match3Manager>.Instance.LoseCondition.Lock(this);
            StartCoroutine(ManageActionOnUIStable());
        }
    }

    void HandleOnCharacterDone(CharacterBehaviour obj) 
    {
        if (obj == behaviour.myCharacterBehaviour) {
            Singleton<Match3Manager>.Instance.LoseCondition.Unlock(this);
            isDoingAction = false;
        }
    }

    void HandleOnUICounterPanelCreated(GameObject obj, UICounterPanel counterPanel) 
    {
        // Binds only once, to the panel created for this object's own configurator, so flights
        // toward other counters are ignored.
        if (collectSendSpecificTileToUI == null && GetComponent<UICounterPanelConfigurator>().uiCounterPanel == counterPanel) {
            collectSendSpecificTileToUI = counterPanel.GetSendSpecificTileToUI();
        }
    }

    void HandleOnAnyTileDestroyed(AbstractTile obj) {
        // Matching mirrors the pair: by color when isByColor is set, otherwise by tile type.
        if (tilePair.isByColor) {
            if (tilePair.tileColor == obj.tileColor) {
                internalDirectCounter += obj.TileValue;
            }
        } else if (tilePair.tileType == obj.tileType) {
            internalDirectCounter += obj.TileValue;
        }
    }

    public void SetCurrentDestroyTiles(int destroyTilesNumber) {
        // A null pair is skipped, and values above the target are ignored, so this never sets
        // current past number.
        if (tilePair == null || destroyTilesNumber > tilePair.number) {
            return;
        }
        tilePair.current = destroyTilesNumber;
    }

    public override void Enable() 
    {
        if (isEnabled) return;
        base.Enable();
        EnableInternalTileCounter();
        isEnabled = true;

        // Covers a target reached while disabled, for example through the direct count folded in
        // by EnableInternalTileCounter just above.
        if (tilePair.current >= tilePair.number) {
            Singleton<Match3Manager>.Instance.LoseCondition.Lock(this);
            StartCoroutine(DelayedManageActionOnReEnable());
        }
    }

    public override void Disable() 
    {
        if (!isEnabled) return;
        base.Disable();
        DisableInternalTilecounter();
        isEnabled = false;
    }

    public override DestroyTilesPair GetTilePairIfExists() 
    {
        // Builds a new pair from the current values, so edits to the result do not reach tilePair.
        return new DestroyTilesPair(tilePair.tileType, tilePair.isByColor, tilePair.tileColor, tilePair.number, tilePair.current, tilePair.specificTileThumbnail);
    }

    IEnumerator ManageActionOnUIStable() 
    {
        while (travellingTilesCount > 0) yield return null;
        // isDoingAction may have changed during the wait, so it is checked again before
        // requesting.
        if (!isDoingAction) ManageAction();
        hasAskedForAction = false;
    }

    IEnumerator DelayedManageActionOnReEnable() 
    {
        // On re-enable, a one-second wait comes before the travelling-tile check.
        yield return new WaitForSeconds(1);
        yield return StartCoroutine(ManageActionOnUIStable());
    }

    protected override void ManageAction() 
    {
        base.ManageAction();
        isDoingAction = true;
        // Subtracting rather than zeroing keeps any overshoot: with number 10 and current 11, one
        // point carries over to the next cycle.
        tilePair.current -= tilePair.number;
    }

    void EnableDirectTemporaryCounter() 
    {
        internalDirectCounter = 0;
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
    }

    void DisableDirectTemporaryCounter() 
    {
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }

    void EnableInternalTileCounter() {
        if (!isInternalCountEnabled) {
            SendSpecificTileToUI.OnSpecificTileLaunchedToUI += HandleOnSpecificTileLaunchedToUI;
            SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
            isInternalCountEnabled = true;
            // Stops the direct counter before folding its total into current, so the same
            // destructions are not counted twice.
            DisableDirectTemporaryCounter();
            tilePair.current += internalDirectCounter;
            if (baseBehaviour != null && baseBehaviour.uiCounterPanel != null) {
                baseBehaviour.uiCounterPanel.SetCurrentDestroyTiles(tilePair.current);
            }
        }
    }

    void DisableInternalTilecounter() {
        if (isInternalCountEnabled) {
            SendSpecificTileToUI.OnSpecificTileLaunchedToUI -= HandleOnSpecificTileLaunchedToUI;
            SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
            isInternalCountEnabled = false;
            // Switches to direct counting of destroyed tiles while the UI counter is off.
            EnableDirectTemporaryCounter();
        }
    }
}
