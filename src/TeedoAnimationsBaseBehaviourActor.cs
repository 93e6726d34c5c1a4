/*
 * Drives a launching character that also reacts to winning. DoAction fires the Launch trigger
 * after the optional stable-board wait. The win event sets onWin and relaunches after launchDelay.
 * Once onWin is set, launches show the net object and no longer close the action. Step sounds loop
 * separately between StartWalkSound and StopWalkSound.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public class TeedoAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
    public Animator myAnimator;
    public GameObject netObject;
    public bool onWin;
    public string stepAudioEvent = string.Empty;
    public float loopDelay;
    private bool isWalking = true;
    public float launchDelay = 1f;

    protected override void Awake()
    {
        base.Awake();
        Match3Logic.OnWinGame += HandleOnWin;
    }

    void OnDestroy() {
        Match3Logic.OnWinGame -= HandleOnWin;
        StopAllCoroutines();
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

    public void OnStartLaunch()
    {
        if(onWin)
        netObject.SetActive(true);
    }

    public void OnEndLaunch()
    {
        // Only launches that end before a win finish the action.
        if (!onWin)
        {
            FinishAction();
        }

    }

    private IEnumerator LogicChain()
    {
        // The action finishes solely through OnEndLaunch.
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        myAnimator.SetTrigger("Launch");
    }

    public void StopWalkSound()
    {
        isWalking = false;
        StopCoroutine("playWalkSound");
    }

    public void StartWalkSound()
    {
        isWalking = true;
        StartCoroutine(playWalkSound(loopDelay));

    }
    /// <summary>
    /// Each pass waits delay seconds and then sends one step event. isWalking is checked only
    /// before each wait, and a delay of 0 sends about one event per frame.
    /// </summary>
    private IEnumerator playWalkSound(float delay)
    {
      while (isWalking)
        {
            yield return new WaitForSeconds(delay);
            AudioEventsBroadcaster.SendAudioEvent(stepAudioEvent, MasterSoundManager.EventOption.PLAY);
        }
    }


    public void HandleOnWin()
    {
        onWin = true;
        StartCoroutine(LaunchNet());
    }

    private IEnumerator LaunchNet()
    {
        yield return new WaitForSeconds(launchDelay);
        myAnimator.SetTrigger("Launch");
    }
}
