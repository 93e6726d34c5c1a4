/*
 * Plays the action animation when the behaviour acts, then finishes the action after a fixed delay
 * rather than on an animation callback.
 */
using System;
using UnityEngine;
using System.Collections;
using ElmeNex;

public class UnkarAnimationsBaseBehaviourActor:AbstractBaseBehaviourActor
{
	public Animator myAnimator;
	public float animationTimeToNextBehavior;

	#region AbstractBaseBehaviourActor implementation

	public override void DoAction ()
	{
		base.DoAction();
		LaunchThrowTilesAnimation();
	}

	#endregion

	IEnumerator LaunchThrowTilesAnimationAsync()
	{
		myAnimator.SetTrigger("Action");
		// FinishAction runs once animationTimeToNextBehavior seconds pass, whatever state the
		// animation is in.
		yield return new WaitForSeconds(animationTimeToNextBehavior);
		FinishAction();
	}

	void LaunchThrowTilesAnimation()
	{
		StartCoroutine(LaunchThrowTilesAnimationAsync());
	}

	#region EventsFromAnimator
	public void OnThrowingTile()
	{
	}
	#endregion
}
