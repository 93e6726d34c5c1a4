using System;
using System.Collections;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// The single entry point for sound. It forwards every call to the backend its prefab holds (the
/// SoundManagerBase component on its object or a child: SoundManagerFabric in the game) and keeps the
/// player's music and effects choices in PlayerPrefs, applying them again at each Init.
/// </summary>
public class MasterSoundManager : PersistentSingleton<MasterSoundManager>
{
	public enum EventOption
	{
		NONE,
		PLAY,
		STOP,
		SWITCH
	}

	private const string playerPrefskey_Music = "Sound_Music_Enabled";
	private const string playerPrefskey_SFX = "Sound_SFX_Enabled";

	[Header("Mixer")]
	public AudioMixerManager audioMixerManager;

	[Header("3D Listener")]
	public MoveToFabricAudioListenerPosition moveToFabricAudioListenerPosition;

	private SoundManagerBase soundManager;

	/// <summary>
	/// Found on first use, so calls made before Init (the voice mute at boot) already reach it.
	/// </summary>
	protected SoundManagerBase SoundManager
	{
		get
		{
			if (soundManager == null)
			{
				soundManager = GetComponentInChildren<SoundManagerBase>();
			}
			return soundManager;
		}
	}

	public void Init()
	{
		SoundManager.Init();
		// A missing key reads as 1: sound is on until the player turns it off.
		SoundManager.SetMusicMute(PlayerPrefs.GetInt(playerPrefskey_Music, 1) == 0);
		SoundManager.SetSFXMute(PlayerPrefs.GetInt(playerPrefskey_SFX, 1) == 0);
	}

	#region events
	public void SendSoundEvent(string eventName, EventOption option = EventOption.PLAY, Action OnFinish = null)
	{
		SoundManager.SendSoundEvent(eventName, option, OnFinish);
	}

	public void SendSoundEvent3D(string eventName, AudioSource audioSource, EventOption option = EventOption.PLAY)
	{
		SoundManager.SendSoundEvent3D(eventName, audioSource, option);
	}

	public void SendSoundEvent3D(string eventName, GameObject audioSource, EventOption option = EventOption.PLAY)
	{
		SoundManager.SendSoundEvent3D(eventName, audioSource, option);
	}

	public void ChangeMusicState(string stateName, EventOption option = EventOption.SWITCH)
	{
		SoundManager.ChangeMusicState(stateName, option);
	}

	public bool ExistAudioEvent(string eventName)
	{
		return SoundManager.ExistAudioEvent(eventName);
	}
	#endregion

	#region mute
	public void SetMusicMute(bool muted)
	{
		SoundManager.SetMusicMute(muted);
		PlayerPrefs.SetInt(playerPrefskey_Music, muted ? 0 : 1);
	}

	public void SetSFXMute(bool muted)
	{
		SoundManager.SetSFXMute(muted);
		PlayerPrefs.SetInt(playerPrefskey_SFX, muted ? 0 : 1);
	}

	/// <summary>
	/// The voice choice is kept by C3POAudiosManager, which calls this.
	/// </summary>
	public void SetVOMute(bool muted)
	{
		SoundManager.SetVOMute(muted);
	}

	public bool IsMusicMute()
	{
		return SoundManager.IsMusicMute();
	}

	public bool IsSFXMute()
	{
		return SoundManager.IsSFXMute();
	}
	#endregion

	#region listener
	public bool Enable3DAudio(GameObject listener)
	{
		return SoundManager.Enable3DAudio(listener);
	}

	public void Disable3DAudio(GameObject listener)
	{
		SoundManager.Disable3DAudio(listener);
	}
	#endregion

	#region assets and lists
	public IEnumerator PreLoadSoundEventLists(params string[] lists)
	{
		return SoundManager.PreLoadSoundEventLists(lists);
	}

	public void CleanUnusedLists()
	{
		SoundManager.CleanUnusedLists();
	}

	public void LoadAsset(string assetName, Action OnLoaded = null)
	{
		SoundManager.LoadAsset(assetName, OnLoaded);
	}

	public void UnloadAsset(string assetName)
	{
		SoundManager.UnloadAsset(assetName);
	}

	public bool IsAssetLoaded(string assetName, out bool currentlyLoaded)
	{
		return SoundManager.IsAssetLoaded(assetName, out currentlyLoaded);
	}

	public string[] GetLoadedAssetsNames()
	{
		return SoundManager.GetLoadedAssetsNames();
	}
	#endregion
}
