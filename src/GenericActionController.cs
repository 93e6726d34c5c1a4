/*
 * Controller with no tile-count target: GetTilePairIfExists returns null. Enable and Disable,
 * guarded by isEnabled, subscribe and unsubscribe the tile-destroyed and tile-reached-UI handlers.
 * isDoingAction is set by ManageAction and cleared when this behaviour's character reports done.
 */
using System.Collections;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public class GenericActionController : AbstractActionController {
    AbstractBaseBehaviour behaviour;
    /// <summary>
    /// Set in ManageAction and cleared in HandleOnCharacterDone, so a new request is skipped while
    /// the previous action is still running.
    /// </summary>
    bool isDoingAction;

    protected override void Awake() {
        base.Awake();
        behaviour = GetComponent<AbstractBaseBehaviour>();
        CharacterBehaviour.OnCharacterDone += HandleOnCharacterDone;
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
        CharacterBehaviour.OnCharacterDone -= HandleOnCharacterDone;

        StopAllCoroutines();
    }

    void HandleOnAnyTileDestroyed(AbstractTile tile) {}

    void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile) {}

    void HandleOnCharacterDone(CharacterBehaviour obj) {
        if (obj == behaviour.myCharacterBehaviour) {
            isDoingAction = false;
        }
    }

    public override void Enable() {
        // The isEnabled guard keeps repeated Enable calls from subscribing the handlers twice.
        if (isEnabled) return;
        base.Enable();
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
        isEnabled = true;
    }

    public override void Disable() {
        if (!isEnabled) return;
        base.Disable();
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
        isEnabled = false;
    }

    public override DestroyTilesPair GetTilePairIfExists() {
        return null;
    }

    /// <summary>
    /// Waits one frame, then requests the action only if none is running.
    /// </summary>
    IEnumerator DelayedManageAction(AbstractTile tile) {
        yield return null;
        if (!isDoingAction) ManageAction();
    }

    protected override void ManageAction() {
        base.ManageAction();
        isDoingAction = true;
    }
}
