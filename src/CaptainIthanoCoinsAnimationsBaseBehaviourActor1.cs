/*
 * Drives a character's coin-throw action and its reactions on a match-3 board. DoAction waits for
 * a stable board when waitForStableBoardToStart is set, then fires the launch trigger. Every
 * destroyed SWConnectionTile can fire the pick trigger, at most once per reactionWaitTime seconds.
 * The action stays open until OnEndLaunch is called from outside this class.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public class CaptainIthanoCoinsAnimationsBaseBehaviourActor1 : AbstractBaseBehaviourActor
{
    public string launchTrigger = "ThrowCoins";
    public string pickTrigger = "Aprobation";
    public Animator myAnimator;
    public Transform dummyCollectPos;
    public GameObject pickEffectPrefrab;
    private float timeSinceLastReaction;
    [SerializeField]
    protected float reactionWaitTime = 2f;

    protected override void Awake()
    {

        base.Awake();
        SWConnectionTile.OnDestroyed += HandleOnDestroyed;

    }

    void OnDestroy() {
        // The event is static, so it keeps this instance reachable until the handler is removed
        // here.
        SWConnectionTile.OnDestroyed -= HandleOnDestroyed;
        StopAllCoroutines();
    }

    protected void HandleOnDestroyed(SWConnectionTile tile)
    {
        // This cooldown is strict. With the last reaction at 10 s and reactionWaitTime 2, tiles
        // destroyed up to 12 s are ignored. Since the field starts at 0, the first reaction needs
        // more than 2 s since level load.
        if (timeSinceLastReaction + reactionWaitTime < Time.timeSinceLevelLoad)
        {
            myAnimator.SetTrigger(pickTrigger);
            timeSinceLastReaction = Time.timeSinceLevelLoad;
        }
    }
    public override void DoAction()
    {
        base.DoAction();
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    public void OnEndLaunch()
    {
        FinishAction();
    }

    private IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        myAnimator.SetTrigger(launchTrigger);
    }
}
