/*
 * Receives animation event callbacks on the animated object and forwards each one to the linked
 * TieFighterAnimationsBaseBehaviourActor.
 */
using UnityEngine;

public class TieFighterEventListener : MonoBehaviour
{
	public TieFighterAnimationsBaseBehaviourActor animationBaseActor;

	#region EventProcesors
	public void OnExitEnded()
	{
		animationBaseActor.OnExitEnded();
	}

	public  void OnEnterEnded()
	{
		animationBaseActor.OnEnterEnded();
	}

	public void OnHit()
	{
		animationBaseActor.OnHit();
	}

	public void OnDie()
	{
		animationBaseActor.OnDie();
	}

	#endregion
}
