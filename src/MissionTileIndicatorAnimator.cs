/*
 * Plays a show/hide animation on the MissionTileIndicator beside it each time its count is set.
 * OnSetCount sets the Animator's "show" bool, sends the optional tap audio event, and starts a
 * timer that clears "show" after waitTime seconds. The bar refresh waits until FullyShown marks
 * the panel as visible. Counts that arrive while it is still shown refresh the bar at once.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ObnoNex.UI;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(MissionTileIndicator))]
public class MissionTileIndicatorAnimator : MonoBehaviour
{
	private MissionTileIndicator indicator;
	private Animator animator;
	public bool fullyShown = false;
	public float waitTime = 2f;

	public string audioEventOnTap = string.Empty;

	public void Awake ()
	{
		indicator = GetComponent<MissionTileIndicator>();
		animator = GetComponent<Animator>();
		
	}

	void OnEnable ()
	{
		indicator.OnSetCount += OnSetCount;
	}

	void OnDisable ()
	{
		indicator.OnSetCount -= OnSetCount;
	}

	public void OnSetCount ()
	{
		// Cancels a pending WaitForClose, so each new count restarts the full waitTime.
		StopAllCoroutines();
		animator.SetBool("show", true);
		if (!string.IsNullOrEmpty(audioEventOnTap))
		{
			AudioEventsBroadcaster.SendAudioEvent(audioEventOnTap, MasterSoundManager.EventOption.PLAY);
		}

		StartCoroutine(WaitForClose());

		if (fullyShown)
		{
			indicator.UpdateValuesNow();
		}
	}

	private IEnumerator WaitForClose()
	{
		yield return new WaitForSeconds(waitTime);
		fullyShown = false;
		animator.SetBool("show", false);
	}

	public void FullyShown ()
	{
		indicator.UpdateValuesNow();
		fullyShown = true;
	}
}
