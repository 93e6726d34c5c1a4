/*
 * Maps the channel and snapshot enums onto mixer groups, exposed volume parameters and named
 * snapshots that are set in the Inspector. Volume calls resolve a channel through getChannel, then
 * write or read its exposed decibel parameter. Mute is a volume of zero. Snapshot calls look up
 * the snapshot by name, blend to it over transitionTime and record the choice in currentSnapshot,
 * which the query methods report.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

public class AudioMixerManager : MonoBehaviour 
{
	public enum ChannelType                // Your custom enumeration
	{
		Master,
		SFX,
		MasterMusic,
		Music,
		BoardSfx,
		slowMo,
		UI,
		MasterSfx,
		MasterVO,
		VO
	};

	public enum SnapshotType                // Your custom enumeration
	{
		Default,
		Pause,
		SlowMotion,
		VO,
		UI
	};

	/// <summary>
	/// Inspector record that links a channel kind to its mixer group and to the name of the exposed
	/// parameter holding its volume in decibels.
	/// </summary>
	[System.Serializable]
	public class AudioChannel
	{
		public ChannelType type;
		public AudioMixerGroup audioMixerGroup;
		public string volumeParameter;
	}

	[Space(10)]
	public AudioMixer audioMixer;

	[Space(5)]
	[Header("Channels")]
	public AudioChannel masterChannel;
	public AudioChannel masterSfxChannel;
	public AudioChannel masterMusicChannel;
	public AudioChannel musicChannel;
	public AudioChannel boardSfxChannel;
	public AudioChannel slowMoChannel;
	public AudioChannel uiChannel;
	public AudioChannel sfxChannel;
	public AudioChannel masterVoChannel;
	public AudioChannel voChannel;

	[Space(5)]
	[Header("Snapshots")]
	public float transitionTime = 0.1f;
	public string defaultSnapshotName;
	public string pauseSnapshotName;
	public string slowMotionSnapshotName;
	public string voSnapshotName;
	public string uiSnapshotName;

	protected AudioMixerSnapshot DefaultSnapshot
	{
		get{return audioMixer.FindSnapshot(defaultSnapshotName);}
	}

	protected AudioMixerSnapshot PauseSnapshot
	{          
		get{return audioMixer.FindSnapshot(pauseSnapshotName);}
	}

	protected AudioMixerSnapshot SlowMotionSnapshot
	{    
		get{return audioMixer.FindSnapshot(slowMotionSnapshotName);}
	}

	protected AudioMixerSnapshot VOSnapshot
	{    
		get{return audioMixer.FindSnapshot(voSnapshotName);}
	}

	protected AudioMixerSnapshot UISnapshot
	{    
		get{return audioMixer.FindSnapshot(uiSnapshotName);}
	}

	GameObject container3dListener;
	protected string currentSnapshotName;
	/// <summary>
	/// Starts as Default, the enum's zero value, until a ChangeTo method runs, whatever snapshot
	/// the mixer actually starts in.
	/// </summary>
	SnapshotType currentSnapshot;

	/// <summary>
	/// IsMuted treats -80 dB as silence, and SetVolume treats 0 dB as full volume.
	/// </summary>
	protected const float minVolume=-80.0f;
	protected const float defVolume=0f;
	protected const float maxVolume=20f;

	private void Awake()
	{
		currentSnapshotName = defaultSnapshotName;
	}

	protected void OnDestroy()
	{	
		StopAllCoroutines();
	}

	#region channel methods

	/// <summary>
	/// Any value not listed, such as an out-of-range cast, falls back to the master channel.
	/// </summary>
	public AudioChannel getChannel(ChannelType _type)
	{
		switch (_type)
		{
		case AudioMixerManager.ChannelType.Master:
			return masterChannel;
		case AudioMixerManager.ChannelType.MasterMusic:
			return masterMusicChannel;
		case AudioMixerManager.ChannelType.Music:
			return musicChannel;
		case AudioMixerManager.ChannelType.MasterSfx:
			return masterSfxChannel;
		case AudioMixerManager.ChannelType.BoardSfx:
			return boardSfxChannel;
		case AudioMixerManager.ChannelType.slowMo:
			return slowMoChannel;
		case AudioMixerManager.ChannelType.UI:
			return uiChannel;
		case AudioMixerManager.ChannelType.SFX:
			return sfxChannel;
		case AudioMixerManager.ChannelType.MasterVO:
			return masterVoChannel;
		case AudioMixerManager.ChannelType.VO:
			return voChannel;
		default:
			return masterChannel;
		}
	}

	public void SetVolume (ChannelType channelType, float volume_01)
	{

		AudioChannel mChannel = getChannel(channelType);

		// Linear in decibels. Mathf.Lerp clamps t, so 0.5 gives -40 dB, 1 or more gives 0 dB, and
		// 0 or less gives -80 dB.
		float db =  Mathf.Lerp(minVolume, defVolume, volume_01);
		mChannel.audioMixerGroup.audioMixer.SetFloat(mChannel.volumeParameter, db);
	}

	/// <summary>
	/// Returns the raw decibel value, for example -40, not the 0..1 scale that SetVolume accepts. A
	/// missing parameter is only logged.
	/// </summary>
	public float GetVolume (ChannelType channelType)
	{
		float volume = 1f;

		AudioChannel mChannel = getChannel(channelType);

		if (!audioMixer.GetFloat(mChannel.volumeParameter, out volume))
		{
			Debug.LogError("SoundManager: Parameter Not Found");
		}
		return volume;
	} 

	public void SetMute(ChannelType channelType, bool muted)
	{			
		// Muting writes -80 dB and unmuting writes 0 dB, so any earlier volume level is not
		// restored.
		SetVolume(channelType, muted ? 0 : 1);
	}

	public bool IsMuted(ChannelType channelType)
	{
		// True only for exactly -80 dB. A quiet but nonzero setting such as 0.01, which gives
		// -79.2 dB, does not count as muted.
		return (GetVolume(channelType) == minVolume);
	}

	#endregion

	#region Snapshots


	public void ChangeToDefaultSnaposhot()
	{
		DefaultSnapshot.TransitionTo(transitionTime);  
		currentSnapshot = SnapshotType.Default;
	}    

	public void ChangeToPausetSnaposhot()
	{
		PauseSnapshot.TransitionTo(transitionTime); 
		currentSnapshot = SnapshotType.Pause;
	}    

	public void ChangeToSlowMotionSnaposhot()
	{
		SlowMotionSnapshot.TransitionTo(transitionTime); 
		currentSnapshot = SnapshotType.SlowMotion;
	}   


	public void ChangeToVOSnaposhot()
	{
		VOSnapshot.TransitionTo(transitionTime); 
		currentSnapshot = SnapshotType.VO;
	}    

	public void ChangeToUISnaposhot()
	{
		UISnapshot.TransitionTo(transitionTime); 
		currentSnapshot = SnapshotType.UI;
	}   

	public SnapshotType GetCurrentSnapshot()
	{
		return currentSnapshot;
	}

	public bool IsSnapshotEnabled(SnapshotType type)
	{
		return currentSnapshot.Equals(type);
	}
	#endregion
}
