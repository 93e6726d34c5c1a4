/*
 * Runs a shooting animation as a character action. After the optional wait for a stable board, the
 * Shoot trigger fires along with the upside-down audio event. The action ends when OnDoShot is
 * called, which also plays the shot sound.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

public class MillenniumFalconAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
    public Animator myAnimator;
    public string upsideDownAudioEvent = "MilleniumFalconUpsideDown";
    public string shotAudioEvent = "MilleniumFalconShot";



    void OnDestroy() {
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

    private IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        LaunchShootAnim();
    }

    protected void LaunchShootAnim()
    {
        myAnimator.SetTrigger("Shoot");
        AudioEventsBroadcaster.SendAudioEvent(upsideDownAudioEvent, MasterSoundManager.EventOption.PLAY);
    }

    public void OnDoShot()
    {
        // FinishAction runs before the shot audio event is sent, so anything reacting to the
        // finish sees it before the sound is requested.
        FinishAction();
        AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY);

    }
}
