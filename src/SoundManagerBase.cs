/*
 * The backend's members are all abstract, so each concrete subclass must implement every one of
 * them. The only state kept at this level is the owner reference, which subclasses inherit.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The backend API that MasterSoundManager forwards to. SoundManagerFabric posts the events to Fabric and mutes
/// through the mixer; SoundManagerUnity resolves them from sound event lists and plays them through SoundManager5.
/// </summary>
public abstract class SoundManagerBase : MonoBehaviour, ISoundManager
{
	/// <summary>
	/// Nothing in this class assigns it, so it stays null until a subclass or its creator sets it.
	/// </summary>
	protected MasterSoundManager _owner;

	public abstract void Init();

	#region events
	/// <summary>
	/// The option defaults to PLAY and OnFinish to null, so a caller that needs no completion
	/// callback can leave both out.
	/// </summary>
	public abstract void SendSoundEvent(string eventName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY, Action OnFinish = null);

	public abstract void SendSoundEvent3D(string eventName, AudioSource audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY);

	/// <summary>
	/// This overload takes the emitting GameObject where the other takes an AudioSource component.
	/// </summary>
	public abstract void SendSoundEvent3D(string eventName, GameObject audioSource, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.PLAY);

	/// <summary>
	/// Unlike the sound events, this call defaults to SWITCH.
	/// </summary>
	public abstract void ChangeMusicState(string stateName, MasterSoundManager.EventOption option = MasterSoundManager.EventOption.SWITCH);

	public abstract bool ExistAudioEvent(string eventName);

	public abstract float GetAudioTime(string audioName);
	#endregion

	#region mute
	public abstract void SetMusicMute(bool muted);

	public abstract void SetSFXMute(bool muted);

	public abstract void SetVOMute(bool muted);

	public abstract void SetMasterMute(bool muted);

	public abstract bool IsMusicMute();

	public abstract bool IsSFXMute();

	public abstract bool IsVOMute();
	#endregion

	#region listener
	public abstract bool Enable3DAudio(GameObject listener);

	public abstract void Disable3DAudio(GameObject listener);
	#endregion

	#region assets and lists
	public abstract IEnumerator PreLoadSoundEventLists(params string[] lists);

	public abstract void CleanUnusedLists();

	public abstract void LoadAsset(string assetName, Action OnLoaded = null);

	public abstract void UnloadAsset(string assetName);

	/// <summary>
	/// An implementation must assign currentlyLoaded on every path, because it is an out parameter,
	/// as well as return the bool.
	/// </summary>
	public abstract bool IsAssetLoaded(string assetName, out bool currentlyLoaded);

	public abstract string[] GetLoadedAssetsNames();
	#endregion
}
