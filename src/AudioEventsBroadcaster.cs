using System;
using System.Collections;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// What the game's objects call to make a sound: each event goes by name to the MasterSoundManager, which hands it
/// to its backend. A delayed event waits on the MasterSoundManager (scaled time), so it does not outlive it.
/// </summary>
public static class AudioEventsBroadcaster
{
	public static void SendAudioEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action OnFinish = null)
	{
		if (MasterSoundManager.IsInstanceValid)
		{
			Singleton<MasterSoundManager>.Instance.SendSoundEvent(eventName, option, OnFinish);
		}
	}

	public static void SendAudioEvent(string eventName, float delay, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY)
	{
		Singleton<MasterSoundManager>.Instance.StartCoroutine(SendDelayed(eventName, delay, option));
	}

	private static IEnumerator SendDelayed(string eventName, float delay, MasterSoundManager.EventOption option)
	{
		yield return new WaitForSeconds(delay);
		SendAudioEvent(eventName, option, null);
	}

	/// <summary>
	/// Plays the event on the given source, which keeps its place in the scene.
	/// </summary>
	public static void Send3DAudioEvent(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY)
	{
		Singleton<MasterSoundManager>.Instance.SendSoundEvent3D(eventName, audioSource, option);
	}

	public static void Send3DAudioEvent(string eventName, GameObject audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY)
	{
		Singleton<MasterSoundManager>.Instance.SendSoundEvent3D(eventName, audioSource, option);
	}

	/// <summary>
	/// Music goes by state: SWITCH changes the track, STOP ends it.
	/// </summary>
	public static void SendMusicEvent(string stateName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.SWITCH)
	{
		if (MasterSoundManager.IsInstanceValid)
		{
			Singleton<MasterSoundManager>.Instance.ChangeMusicState(stateName, option);
		}
	}

	/// <summary>
	/// Voice lines are plain events on the voice channel; OnFinish runs when the line ends or is stopped.
	/// </summary>
	public static void SendVOEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action OnFinish = null)
	{
		Singleton<MasterSoundManager>.Instance.SendSoundEvent(eventName, option, OnFinish);
	}

	public static bool ExistAudioEvent(string eventName)
	{
		return Singleton<MasterSoundManager>.Instance.ExistAudioEvent(eventName);
	}
}
