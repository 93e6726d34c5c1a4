/*
 * Drives the animator, particles and audio of a character that alternates between entering and
 * exiting on each action. LogicChain only flips currentState and fires the matching trigger. The
 * action finishes when OnEnterEnded or OnExitEnded is called while the state still matches. It
 * also listens to the static OnGraphicEndedMoving event and plays a hit or an evade when a graphic
 * lands on its parent transform.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class TieFighterAnimationsBaseBehaviourActor : AbstractBaseBehaviourActor
{
	enum AnimationState {
		Enter,
		Exit,
	}

	public Animator myAnimator;
	public Transform hitPosition;
	public GameObject hitParticle;
	public GameObject smokeParticle;
	public bool dieOnHit;

	/// <summary>
	/// The state starts at Enter, the enum's default value, so the first action plays the Exit
	/// animation.
	/// </summary>
	AnimationState currentState;
	public string evadeAudioEvent = "TieFighterFlyBy";
	public string flyAudioEvent = "TieFighterFlyLoop";
	public string hitAudioEvent = string.Empty;
	public string shotAudioEvent = "TieFighterShot";
	public string destroyAudioEvent = "TieFighterDestroyed";
	public string destroyTileAudioEvent = "TieFighterDestroysTile";
	public string explosionLayoutAudioEvent = "TieFighterExplosionLayout";

	public override void InitComponent(Core.Json.Levels.CharactersSerializer.AbstractCharacterSerializer jsonData, int boardNumber)
	{
		ThrowGraphicAtCharacterBaseBehaviourActor.OnGraphicEndedMoving += HandleOnGraphicEndedMoving;
		InitializeAnim();
	}

	void InitializeAnim()
	{
		AudioEventsBroadcaster.SendAudioEvent(flyAudioEvent, MasterSoundManager.EventOption.PLAY);
		// Even positions set the alternate animation: position 2 gives true and position 3 gives
		// false.
		bool alterAnim = baseBehaviour.position % 2 == 0 ? true : false;

		myAnimator.SetBool("Anim Alt", alterAnim);

	}


	void HandleOnGraphicEndedMoving(GameObject graphic, Transform target, bool noOffset)
	{
		// The event fires for every thrown graphic, so only graphics aimed at this object's parent
		// transform count.
		if (target != transform.parent)
			return;

		// A shot with no offset counts as a hit, and an offset shot is evaded.
		if (noOffset)
			LaunchHitAnim();
		else
			LaunchEvadeAnim();
	}


	void OnDestroy()
	{
		// The fly loop started in InitializeAnim stops here, together with the event subscription.
		AudioEventsBroadcaster.SendAudioEvent(flyAudioEvent, MasterSoundManager.EventOption.STOP);

		StopAllCoroutines();
		ThrowGraphicAtCharacterBaseBehaviourActor.OnGraphicEndedMoving -= HandleOnGraphicEndedMoving;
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

	IEnumerator LogicChain()
	{
		if (waitForStableBoardToStart)
			while (!Match3Manager.Instance.logic.IsBoardStable)
				yield return null;

		if (currentState == AnimationState.Exit) {
			currentState = AnimationState.Enter;
			LaunchEnterAnim();

			Debug.Log("LaunchEnterAnim");
		} else if (currentState == AnimationState.Enter) {
			currentState = AnimationState.Exit;
			LaunchExitAnim();

			Debug.Log("LaunchExitAnim");
		}
	}

	#region LAUNCH FUNCTIONS
	protected void LaunchExitAnim()
	{
		myAnimator.SetTrigger("Exit");
		// The shot sound plays 0.75 s after the Exit trigger and the explosion sound 0.8 s after
		// it.
		RenneZoUtils.Instance.DoAfterSeconds(0.75f, () =>
			{
				AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY);
			}
		);
		RenneZoUtils.Instance.DoAfterSeconds(0.8f, () =>
			{
				AudioEventsBroadcaster.SendAudioEvent(explosionLayoutAudioEvent, MasterSoundManager.EventOption.PLAY);
			}
		);
	}

	protected void LaunchEnterAnim()
	{
		myAnimator.SetTrigger("Enter");
	}

	public void LaunchEvadeAnim()
	{
		myAnimator.SetTrigger("Evade");
		AudioEventsBroadcaster.SendAudioEvent(evadeAudioEvent, MasterSoundManager.EventOption.PLAY);
	}

	public void LaunchHitAnim()
	{
		if (!dieOnHit)
		{
			myAnimator.SetTrigger("Hit");

		}
		else
		{
			LaunchDieAnim();
		}
		// The hit sound plays on both branches, so with dieOnHit set it comes after the Die
		// trigger and its sound.
		AudioEventsBroadcaster.SendAudioEvent(hitAudioEvent, MasterSoundManager.EventOption.PLAY);

	}

	public void LaunchDieAnim()
	{
		myAnimator.SetTrigger("Die");
		AudioEventsBroadcaster.SendAudioEvent(destroyAudioEvent, MasterSoundManager.EventOption.PLAY);
	}
	#endregion

	public void OnExitEnded()
	{
		if (currentState == AnimationState.Exit) {
			FinishAction();
		}
	}

	public void OnEnterEnded()
	{
		if (currentState == AnimationState.Enter) {
			FinishAction();
		}
	}

	public void OnHit()
	{
		ParticleSystem hitParticleInstance = Instantiate(hitParticle).GetComponentInChildren<ParticleSystem>();
		hitParticleInstance.transform.SetParent(hitPosition);
		// The particle system is moved under hitPosition at a fixed local offset and given its
		// layer; Play(true) also starts its child systems.
		hitParticleInstance.transform.localPosition = new Vector3(1f, -1.2f, 0);
		hitParticleInstance.gameObject.layer = hitPosition.gameObject.layer;
		hitParticleInstance.Play(true);
	}

	public void OnDie()
	{
		ParticleSystem hitParticleInstance = Instantiate(smokeParticle).GetComponentInChildren<ParticleSystem>();
		hitParticleInstance.transform.SetParent(hitPosition);
		hitParticleInstance.transform.localPosition = Vector3.zero;
		hitParticleInstance.gameObject.layer = hitPosition.gameObject.layer;
		hitParticleInstance.Play(true);
	}

	public void HandleOnWin()
	{
		// Plays the exit animation without changing currentState.
		LaunchExitAnim();
	}

}
