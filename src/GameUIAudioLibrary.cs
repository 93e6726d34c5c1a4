/*
 * Plays and stops UI sounds by sending event names to AudioEventsBroadcaster with a PLAY or STOP
 * option. The repeating-sound methods take the event name from the caller, while the goal clip
 * uses goalReachedAudioEvent. ReproduceRepetitiveClip and StartRepetitiveSound send the same PLAY
 * request.
 */
using ObnoNex.Game;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;
using UnityEngine;

public class GameUiAudioLibrary : AbstractAudioLibrary
{
    #region fields

    [Space(5f)]
    [Header("Game UI Logic Audio")] 
    public string goalReachedAudioEvent;

    #endregion


    #region methods

    public void ReproduceRepetitiveClip(string repetitiveSound)
    {
        AudioEventsBroadcaster.SendAudioEvent(repetitiveSound,  MasterSoundManager.EventOption.PLAY);
    }


    public void StartRepetitiveSound(string repetitiveSound)
    {
        AudioEventsBroadcaster.SendAudioEvent(repetitiveSound, MasterSoundManager.EventOption.PLAY);
    }

    public void StopRepetitiveSound(string repetitiveSound)
    {
        AudioEventsBroadcaster.SendAudioEvent(repetitiveSound, MasterSoundManager.EventOption.STOP);
    }

	public void ReproduceGoalReachedClip()
	{
        AudioEventsBroadcaster.SendAudioEvent(goalReachedAudioEvent, MasterSoundManager.EventOption.PLAY);
	}
	

    #endregion

}
