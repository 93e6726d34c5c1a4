/*
 * Runs one character action. LogicChain optionally waits for a stable board, fires the launch
 * trigger, and after 1.2 seconds finishes the action unless OnEndLaunch already did. Whichever of
 * the two comes first calls FinishAction, and the other then sees isFinishedActionCalled and does
 * nothing.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Layout;
using UnityEngine;

public class GrummgarDrinkAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
    public string launchTrigger = "ThrowCoins";
    public Animator myAnimator;
    public Transform dummyCollectPos;
    public GameObject pickEffectPrefrab;
    private float timeSinceLastReaction;
    [SerializeField]
    protected float reactionWaitTime = 2f;
    /// <summary>
    /// Guards against finishing twice, since both the timer and the animation event can finish the
    /// action; each action clears it when it starts.
    /// </summary>
    private bool isFinishedActionCalled;


    protected List<AbstractTile> pendingTilesToDestroy = new List<AbstractTile>();
    private BaseLayout layout;
    public BaseLayout Layout
    {
        // Finds the layout in the scene on first use and caches it. The search repeats on each
        // read while none is found.
        get
        {
            if (layout == null)
                layout = FindObjectOfType<BaseLayout>();
            return layout;
        }
    }

    protected override void Awake()
    {

        base.Awake();
    }

    void OnDestroy() {
        StopAllCoroutines();
    }
    public override void DoAction()
    {
        base.DoAction();
        isFinishedActionCalled = false;
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    public void OnEndLaunch()
    {
        if (!isFinishedActionCalled)
        {
            FinishAction();
            isFinishedActionCalled = true;
        }

    }

    private IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            // This is polled once per frame, so the launch waits as long as the board stays
            // unstable.
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        myAnimator.SetTrigger(launchTrigger);
        // This is the fallback timing: it finishes the action even if OnEndLaunch is never called.
        yield return new WaitForSeconds(1.2f);
        if (!isFinishedActionCalled)
        {
            FinishAction();
            isFinishedActionCalled = true;
        }
    }
}
