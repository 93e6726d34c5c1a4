/*
 * Holds a level music event name set in the inspector and asks the audio broadcaster to play it,
 * with no completion callback.
 */
using UnityEngine;

public class BoardAudioLibrary : AbstractAudioLibrary {

	//sounds
	[Space(5)][Header("Game Logic Audio")]
	[SerializeField]protected string levelMusic;

	public BoardAudioLibrary(){
		
	}

	public void ReproduceMusicClip(){
		AudioEventsBroadcaster.SendAudioEvent(this.levelMusic, MasterSoundManager.EventOption.PLAY, (System.Action)null);
	}


}
