/*
 * Fills the behaviour's targetCharacters with the transforms of scene objects tagged
 * targetCharacterTag, after an optional wait for a stable board. It then finishes the action in
 * the same frame.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

[RequireComponent(typeof(BaseBehaviour))]
public class SelectCharacterTargetsBaseBehaviourActor : AbstractBaseBehaviourActor 
{
    public string targetCharacterTag = "CharacterTarget";

    protected override void Awake() {
        base.Awake();
    }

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
        baseBehaviour.targetCharacters = GetTargetCharacters();
        FinishAction();
        yield return null;
    }

    private List<Transform> GetTargetCharacters() {
        List<Transform> targets = new List<Transform>();
        // Only active objects are found, in no guaranteed order. If none are tagged the list is
        // empty, and an undefined tag makes Unity throw.
        var objs = GameObject.FindGameObjectsWithTag(targetCharacterTag);
        foreach (GameObject o in objs) {
            targets.Add(o.transform);
        }
        return targets;
    }
}
