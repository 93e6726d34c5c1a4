/*
 * Animator exposing shake and stamp trigger methods; shake also plays the assigned particle
 * system.
 */
using UnityEngine;

public class HappaboreAnimator : CharacterAnimator {

	public ParticleSystem shakeParticles;

	#region Shake Animations
	[Header("Shake Animation")]
	public string shakeTrigger = "Shake";

	#endregion


	#region Stamp Animations
	[Header("Stamp Animation")]
	public string stampTrigger = "Stamp";

	#endregion

	[AnimatorMethod]
	public void DoShakeAnim()
	{
		MyAnimator.SetTrigger(shakeTrigger);
		shakeParticles.Play();
	}

	[AnimatorMethod]
	public void DoStampAnim()
	{
		MyAnimator.SetTrigger(stampTrigger);
	}
}
