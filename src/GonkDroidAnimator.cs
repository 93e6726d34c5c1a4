/*
 * Animator for one character type. Its walk moves the character toward a destination each frame
 * and then finishes the current action. Its charge plays a trigger and spawns particles.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

public class GonkDroidAnimator : CharacterAnimator {



	public GameObject chargeParticlesPrefab;


	public GameObject walkDestination;

	#region Electrify Animations
	[Header("Electrify Animation")]
	public string chargeTrigger = "Electrify";

	#endregion


	#region Walk Animations
	[Header("Walk Animation")]
	public string walkTrigger = "Walk";

	public float walkSpeed = 0.2f;

    #endregion

	[AnimatorMethod]
	public void TravelToDestination()
	{
		MyAnimator.SetBool(walkTrigger, true);

		StartCoroutine(WalkToTravel());
	}

	IEnumerator WalkToTravel()
	{
		// Loops until the character is within 1 unit of the destination, with walkSpeed scaled by
		// frame time.
		while (Vector3.Distance(walkDestination.transform.position, characterTranform.position) > 1.0f)
		{
			characterTranform.position = MyAnimator.transform.position + (walkDestination.transform.position - characterTranform.position).normalized * walkSpeed * Time.deltaTime;
			yield return null;
		}

		MyAnimator.SetBool(walkTrigger, false);

		// Finishing here ends the character's current action once the walk is done.
		RaiseManualFinish();
	}

	[AnimatorMethod]
	public void DoChargeAnim()
	{
		MyAnimator.SetTrigger(chargeTrigger);
		SpawnChargeParticles();
	}

	void SpawnChargeParticles()
	{
        if (chargeParticlesPrefab == null)
        {
            return;
        }
        
        var obj = Instantiate(chargeParticlesPrefab);
        obj.transform.position = characterTranform.position;
        // Particles go under the shared FX pool and are destroyed after 5 seconds; a missing
        // prefab skips them.
        obj.transform.SetParent(Match3Manager.Instance.fxPool);
        Destroy(obj, 5f);
	}
}
