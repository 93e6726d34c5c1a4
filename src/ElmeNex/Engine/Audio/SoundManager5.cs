/*
 * Central audio controller on a Unity AudioMixer. Each AudioChannel pairs a mixer group with a
 * pool manager, and play requests are routed to a channel's pool by ChannelType. Snapshot changes
 * go through StartTransition, which starts the mixer's own blend and, in a coroutine, ramps the
 * exposed master, master-SFX and music volume parameters toward the matching SnapshotData entry.
 * currentSnapshotName, set in Awake and after each completed ramp, tells the Reset methods which
 * entry's volumes to restore.
 */
namespace ElmeNex.Engine.Audio
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using ElmeNex.Core.Utils;
	using UnityEngine.Audio;
	[System.Serializable]
	public class SnapshotData{

		public string snapshotName;
		public string sceneName;
		public float masterVolume;
		public float masterSfxVolume;
		public float musicVolume;
		public float sfxVolume;
		public float boardSfxVolume;
		
		/// <summary>
		/// Linear search returning the first entry whose sceneName matches, so a later duplicate is
		/// never reached. It logs an error and returns null when the list is null or nothing
		/// matches.
		/// </summary>
		public static SnapshotData GetSnapshotForScene(List<SnapshotData> _list, string _sceneName){
			if(_list == null){ 
				Debug.LogError("List null"); 
				return null;
			}
			foreach(SnapshotData s in _list){
				if(s.sceneName == _sceneName){ 
					return s;
				}
			}
			Debug.LogError("No SnapshotData found for scene " + _sceneName);
			return null;
		}
		/// <summary>
		/// Same first-match search, keyed on snapshotName. DoTransition and the Reset methods pass
		/// mixer snapshot names here, so those names must match entries in the list.
		/// </summary>
		public static SnapshotData GetSnapshotDataWithName(List<SnapshotData> _list, string _snapshotName){
			if(_list == null){ 
				Debug.LogError("List null"); 
				return null;
			}
			foreach(SnapshotData s in _list){
				if(s.snapshotName == _snapshotName){ 
					return s;
				}
			}
			Debug.LogError("No SnapshotData found for scene " + _snapshotName);
			return null;
		}
	}


	///<summary>
	/// A "channel" combines everything needed for a certain type of sounds:
	///	- Type : The type of channel. Permit to access combined volumes mixer from code
	/// - MixerGroup used by AudioSources in this channel
	/// - Pool manager to hold AudioSources & control how sounds are played
	///</summary>
	[System.Serializable]
	public class AudioChannel{
		public enum ChannelType{
			Master = 0,
			SFX = 1,
			Music = 2,
			BoardSfx = 3,
			slowMo = 4,
			UI = 5,
			MasterSfx = 6,
		}
		
		public ChannelType type;
		public AudioMixerGroup audioMixerGroup;
		public AudioPoolManager audioPoolManager;
		public string volumeParameter;

		/// <summary>
		/// Hands the channel's mixer group to its pool manager. This must run before the pool plays
		/// anything, and Awake does it for every channel.
		/// </summary>
		public void InitChannel(){
			audioPoolManager.Init(audioMixerGroup);
		}
	}

	[System.Serializable]
	public class PairSceneSnapshot{
		public string sceneName;
		public string snapshotName;
	}
	
	///<summary>
	/// Main SoundManager.
	/// Use channels to configure different types of sounds
	///</summary>
	public class SoundManager5 : Singleton<SoundManager5>
	{
		[Space(10.0f)]
		public AudioMixer audioMixer;
		[Space(5.0f)]
		[Header ("Channels")]
		public AudioChannel masterChannel;
		public AudioChannel masterSfxChannel;
		public AudioChannel musicChannel;
		public AudioChannel boardSfxChannel;
		public AudioChannel slowMoChannel;
		public AudioChannel uiChannel;
		public AudioChannel sfxChannel;
		[Space(5.0f)]
		[Header ("Snapshots")]
		[SerializeField]
		protected List<SnapshotData> snapshotData;
		public string defaultSnapshotName;
		public string pauseSnapshotName;
		public string slowMotionSnapshotName;

		/// <summary>
		/// Names the SnapshotData entry whose volumes the Reset methods restore. It starts as
		/// defaultSnapshotName and changes only when a DoTransition ramp runs to its end.
		/// </summary>
		protected string currentSnapshotName;

		/// <summary>
		/// Handle of the running DoTransition so a new transition can stop it. Without it, two
		/// ramps would write the same mixer parameters each frame.
		/// </summary>
		private Coroutine transitionCoroutine;

		protected AudioMixerSnapshot PauseSnapshot{
			get {return audioMixer.FindSnapshot(pauseSnapshotName);}
		}
		protected AudioMixerSnapshot SlowMotionSnapshot{
			get {return audioMixer.FindSnapshot(slowMotionSnapshotName);}
		}

		GameObject container3dListener; 
		[SerializeField]
		private AudioListener myAudioListener;
		
		void Awake()
		{
			currentSnapshotName = defaultSnapshotName;
			if(masterChannel != null){
				masterChannel.InitChannel();
				musicChannel.InitChannel();
				masterSfxChannel.InitChannel();
				boardSfxChannel.InitChannel();
				slowMoChannel.InitChannel();
				uiChannel.InitChannel();
				sfxChannel.InitChannel();
			}
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			StopAllCoroutines();
		}
		
		public AudioChannel getChannel(AudioChannel.ChannelType _type){
			switch(_type){
				case AudioChannel.ChannelType.Master:  return masterChannel;
				case AudioChannel.ChannelType.Music:   return musicChannel;
				case AudioChannel.ChannelType.MasterSfx:     return masterSfxChannel;
				case AudioChannel.ChannelType.BoardSfx: return boardSfxChannel;
				case AudioChannel.ChannelType.slowMo:  return slowMoChannel;
				case AudioChannel.ChannelType.UI:      return uiChannel;
				case AudioChannel.ChannelType.SFX:     return sfxChannel;
				default: 								return masterChannel;
			}
		}

		/// <summary>
		/// Adds a listener to the given object and disables this manager's own one, so a single
		/// AudioListener stays active. Returns false without changes when container is null.
		/// </summary>
		public bool Enable3dListener(GameObject container){
			if(container != null) container.AddComponent<AudioListener>();
			else return false;

			myAudioListener.enabled = false;

			return true;
		}

		/// <summary>
		/// Reverses Enable3dListener: removes the container's listener if a container is given,
		/// then re-enables this manager's listener. Always returns true.
		/// </summary>
		public bool Disable3dListener(GameObject container = null){
			if(container != null)  Destroy(container.GetComponent<AudioListener>());

			myAudioListener.enabled = true;

			return true;
		}

		public	void	ResetMasterVolume()
		{
			SetMasterVolume(SnapshotData.GetSnapshotDataWithName(snapshotData, currentSnapshotName).masterVolume);			
		}

		public	void	ResetSFXVolume()
		{
			SetMasterSFXVolume(SnapshotData.GetSnapshotDataWithName(snapshotData, currentSnapshotName).masterSfxVolume);			
		}
		
		public void ResetMusicVolume()
		{
			SetMusicVolume(SnapshotData.GetSnapshotDataWithName(snapshotData, currentSnapshotName).musicVolume);			
		}

		public bool IsMusicMute(){
			// A parameter at exactly -80 dB, the lowest level of a Unity mixer fader, counts as
			// muted. Any other value, even -79.9, does not.
			return GetMusicVolume() == -80;
		}

		public bool IsSFXMute(){
			return GetSFXVolume() == -80;
		}
		
		public void SetMasterVolume(float volume){
			// Writes the exposed mixer parameter directly. A DoTransition ramp still running may
			// overwrite it on its next frame.
			audioMixer.SetFloat(masterChannel.volumeParameter, volume);
		}
		
		public void SetMasterSFXVolume(float volume){
			audioMixer.SetFloat(masterSfxChannel.volumeParameter, volume);
		}
		
		public void SetMusicVolume(float volume){
			audioMixer.SetFloat(musicChannel.volumeParameter, volume);
		}

		public	float	GetMasterVolume()
		{
			float	volume = 1.0f;

			// GetFloat fails when volumeParameter is not exposed on audioMixer. The error is
			// logged and the out value is returned as it stands.
			if (!audioMixer.GetFloat(masterChannel.volumeParameter, out volume))
				Debug.LogError("SoundManager: Parameter Not Found");

			return	volume;
		}
		
		public	float	GetSFXVolume()
		{
			float	volume = 1.0f;
			
			if (!audioMixer.GetFloat(masterSfxChannel.volumeParameter, out volume))
				Debug.LogError("SoundManager: Parameter Not Found");
			
			return	volume;
		}
		
		public	float	GetMusicVolume()
		{
			float	volume = 1.0f;
			
			if (!audioMixer.GetFloat(musicChannel.volumeParameter, out volume))
				Debug.LogError("SoundManager: Parameter Not Found");
			
			return	volume;
		}
		
		public	void	ToogleTransitionToSnapshotPause(bool doPause, float transitionTime = 1.0f)
		{
			if(doPause){
				StartTransition(PauseSnapshot, transitionTime);
			}
			else{
				// Leaving pause returns to the snapshot mapped to the loaded scene, or to the
				// default one when that scene has no entry.
				TransitionToSnapshot(Application.loadedLevelName, transitionTime);
			}
		}

		public	void	ToogleTransitionToSnapshotSlowMo(bool doSlowMo, float transitionTime = 1.0f)
		{
			if(doSlowMo){
				StartTransition(SlowMotionSnapshot, transitionTime);
			}
			else{
				TransitionToSnapshot(Application.loadedLevelName, transitionTime);
			}
		}

		public	void	TransitionToSnapshot(string sceneName, float transitionTime = 1.0f)
		{
			SnapshotData sceneData = SnapshotData.GetSnapshotForScene(snapshotData,sceneName);
			string targetName = sceneData != null ? sceneData.snapshotName : defaultSnapshotName;
			StartTransition(audioMixer.FindSnapshot(targetName), transitionTime);
			
		}

		private void StartTransition(AudioMixerSnapshot toSnapshot, float transitionTime)
		{
			// Only the volume ramp stops. currentSnapshotName keeps the last snapshot whose ramp
			// completed.
			if(transitionCoroutine != null) StopCoroutine(transitionCoroutine);
			transitionCoroutine = StartCoroutine(DoTransition(toSnapshot, transitionTime));
		}
		
		protected IEnumerator DoTransition(AudioMixerSnapshot toSnapshot, float transitionTime)
		{	
			// Starts the mixer's own blend. The loop below ramps the exposed volume parameters
			// alongside it.
			toSnapshot.TransitionTo(transitionTime);

			SnapshotData data = SnapshotData.GetSnapshotDataWithName(snapshotData, toSnapshot.name);

			float currentTime = 0.0f;
			float percent = 0.0f;
			
			float	initialMasterVolume = GetMasterVolume();
			float	initialSfxVolume = GetSFXVolume();
			float	initialMusicVolume = GetMusicVolume();

			// Mute state is read once, before the ramp. A muted music or SFX channel is left
			// untouched, and master ramps only when neither is muted, so a muted channel stays at
			// -80 across snapshot changes.
			bool isMusicMute = IsMusicMute();
			bool isSfxMute = IsSFXMute();
			
			yield return null;

			// Example: with transitionTime 1 and music going from -10 to 0, after 0.5 s percent is
			// 0.5 and music is set to -5. Unscaled time keeps the ramp moving while Time.timeScale
			// is 0.
			if(!isMusicMute || !isSfxMute) while(currentTime <= transitionTime){

				percent = currentTime / transitionTime;

				if(!isMusicMute && !isSfxMute) SetMasterVolume(Mathf.Lerp(initialMasterVolume, data.masterVolume, percent));
				if(!isSfxMute)SetMasterSFXVolume(Mathf.Lerp(initialSfxVolume, data.masterSfxVolume, percent));
				if(!isMusicMute)SetMusicVolume(Mathf.Lerp(initialMusicVolume, data.musicVolume, percent));

				currentTime += Time.unscaledDeltaTime;

				yield return null;
			}
			
			// The loop exits once currentTime passes transitionTime, usually before percent
			// reaches exactly 1. The targets are therefore written here.
			if(!isMusicMute && !isSfxMute)SetMasterVolume(data.masterVolume);
			if(!isSfxMute)SetMasterSFXVolume(data.masterSfxVolume);
			if(!isMusicMute)SetMusicVolume(data.musicVolume);

			currentSnapshotName = toSnapshot.name;
		}
		
		public AudioSource MusicFadeIn(AudioClip _newClip, float _fadeLength, bool _loop, bool _ignoreCurrentMusic = false){
			// The music channel's pool manager must be a MusicPoolManager, because the as cast
			// gives null for any other type.
			return (musicChannel.audioPoolManager as MusicPoolManager).MusicFadeIn(_newClip, _fadeLength, _loop, _ignoreCurrentMusic);
		}

		public void AllMusicFadeOut(float _fadeLength){
			(musicChannel.audioPoolManager as MusicPoolManager).AllMusicFadeOut(_fadeLength);
		}
		
		public AudioSource PlayBoardFx(AudioClip _clip)
		{
			if(_clip == null) return null;
			return PlaySound(_clip, AudioChannel.ChannelType.BoardSfx);
		}

		public void PlayDelayedBoardFx(AudioClip _clip, float _delay)
		{
			StartCoroutine(delayedBoardFx(_clip, _delay));
		}
		private IEnumerator delayedBoardFx(AudioClip _clip, float _delay){
			// WaitForSeconds uses scaled time, so a delay started while Time.timeScale is 0 waits
			// until time resumes.
			yield return new WaitForSeconds(_delay);
			PlaySound(_clip, AudioChannel.ChannelType.BoardSfx);
		}

		private IEnumerator delayedSound(AudioClip _clip, float _delay, bool _loop, AudioChannel.ChannelType _channelType){
			yield return new WaitForSeconds(_delay);
			PlaySound(_clip, _loop, null, _channelType);
		}

		public void PlayDelayedSound(AudioClip _clip, float _delay, bool _loop, AudioChannel.ChannelType _channelType = AudioChannel.ChannelType.MasterSfx)
		{
			StartCoroutine(delayedSound(_clip, _delay, _loop, _channelType));
		}
		
		/* easy functions to play sound easily without having to setup many parameters */
		public	AudioSource	PlaySound(AudioClip _clip, AudioChannel.ChannelType _channelType = AudioChannel.ChannelType.MasterSfx)
		{
			// When the channel has no pool manager, nothing plays and null is returned.
			AudioPoolManager _pm = getChannel(_channelType).audioPoolManager;

			if(_pm)
				return	_pm.PlaySound(_clip, false, null);
			return null;
		}
		
		public	AudioSource	PlaySound(AudioClip _clip, bool _loop = false, GameObject _whoPlays = null, AudioChannel.ChannelType _channelType = AudioChannel.ChannelType.MasterSfx)
		{
			AudioPoolManager _pm = getChannel(_channelType).audioPoolManager;
			
			if(_pm)
				return	_pm.PlaySound(_clip, 1.0f, 500.0f, 1.0f, (AudioSource)null, Vector3.zero, 1.0f, _loop, _whoPlays);
			
			return null;
		}
		
		public	AudioSource	PlaySound(AudioClip _clip, float _volume, float _pitch, bool _loop = false, GameObject _whoPlays = null, AudioChannel.ChannelType _channelType = AudioChannel.ChannelType.MasterSfx)
		{
			AudioPoolManager _pm = getChannel(_channelType).audioPoolManager;
			
			if(_pm)
				return	_pm.PlaySound(_clip, _pitch, 500.0f, 1.0f, (AudioSource)null, Vector3.zero, _volume, _loop, _whoPlays);
			
			return	null;
		}
	}
}
