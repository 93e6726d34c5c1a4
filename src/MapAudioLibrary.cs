/*
 * Extends BoardAudioLibrary with Inspector-assigned clips for the projector pass and loop and an
 * array of trigger clips.
 */
using UnityEngine;

public class MapAudioLibrary : BoardAudioLibrary {
		
	[Space (5), Header ("Projector Sounds")]
	[SerializeField]
	private AudioClip projectorFirstPass;
	[SerializeField]
	private AudioClip projectorLoop;

	[Space (5), Header ("Triggers Audio")]
	[SerializeField]
	private AudioClip[] triggers;

	private AudioSource projectorLoopSource;

	public void ReproduceTriggerClip (int audio)
	{
	}
}
