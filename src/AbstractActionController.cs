/*
 * Base for components that turn a character behaviour's trigger into a turn request. Awake caches
 * the parent CharacterBehaviour and the sibling AbstractBaseBehaviour, then subscribes to static
 * events. OnDestroy unsubscribes and calls Disable. Enable and Disable are empty hooks that
 * subclasses fill; they are driven by the character's own enable and disable events and by board
 * free fall. ManageAction raises the board shuffle block count and queues an ActionReservation
 * with the level director. The matching decrement happens when this behaviour reports its action
 * finished.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Turns;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public abstract class AbstractActionController : MonoBehaviour {
    public Action DoAction;
    public int priority { get; set; }
    public bool invokeDoActionAfterStableBoard { get; set; }
    public bool actsAlone { get; set; }
    public bool isBoardLocked { get; protected set; }

    protected CharacterBehaviour characterBehaviour;
    protected AbstractBaseBehaviour baseBehaviour;
    /// <summary>
    /// Starts false in Awake; subclasses use it to make Enable and Disable idempotent.
    /// </summary>
    protected bool isEnabled;

    protected virtual void Awake() {
        characterBehaviour = GetComponentInParent<CharacterBehaviour>();
        baseBehaviour = GetComponent<AbstractBaseBehaviour>();
        isEnabled = false;
        // These events are static and fire for every character, so the handlers below filter by
        // the cached references.
        CharacterBehaviour.OnEnable += HandleOnEnable;
        CharacterBehaviour.OnDisable += HandleOnDisable;
        Match3Logic.OnFreeFall += HandleOnFreeFall;
        AbstractBaseBehaviour.OnActionFinished += HandleOnActionFinished;
    }

    protected virtual void OnDestroy() 
    {
        CharacterBehaviour.OnEnable -= HandleOnEnable;
        CharacterBehaviour.OnDisable -= HandleOnDisable;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        AbstractBaseBehaviour.OnActionFinished -= HandleOnActionFinished;
        // Runs after unsubscribing, so a subclass's Disable teardown still happens when the object
        // is destroyed.
        Disable();
    }

    void HandleOnEnable(CharacterBehaviour obj)
    {
        if (obj != characterBehaviour) return;
        Enable();
    }

    void HandleOnDisable(CharacterBehaviour obj) 
    {
        if (obj != characterBehaviour) return;
        Disable();
    }

    void HandleOnFreeFall() {
        Disable();
    }

    void HandleOnActionFinished(AbstractBaseBehaviour obj) {
        // Pairs with the increment in ManageAction: each finished action of this behaviour lowers
        // the count by one.
        if (obj == baseBehaviour) Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock--;
    }

    protected virtual void ManageAction() {
        // Raised before the turn is requested, so shuffling stays blocked from the reservation
        // until the behaviour's finish event.
        Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock++;
        ActionReservation actionReservation = new ActionReservation(DoAction, baseBehaviour, priority, characterBehaviour.charBlocksInput, actsAlone);
        Singleton<SWGame>.Instance.Logic.levelDirector.AskForTurn(actionReservation);
    }

    public virtual void Enable() { }

    public virtual void Disable() { }

    public virtual void ResetCounterData() {
        if (baseBehaviour != null && baseBehaviour.uiCounterPanel != null) baseBehaviour.uiCounterPanel.ResetUI();
    }

    public AbstractBaseBehaviour GetBehaviour() {
        return baseBehaviour;
    }

    public abstract DestroyTilesPair GetTilePairIfExists();
}
