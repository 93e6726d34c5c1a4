/*
 * Holds the serializable settings for one sound. These are its key name, clip, music flag,
 * looping, action, channel, delay and whether to ignore current music. Each setting is kept in an
 * inspector-editable field and read or written through a get/set property with no checks.
 */
using UnityEngine;
using System;
using ElmeNex.Engine.Audio;

namespace ObnoNex.Audio
{
	[Serializable]
	public class SoundEvent
	{
		#region Types enumeration
		[Serializable]
		public enum SoundEventAction
		{
			/// <summary>
			/// Play is the first member, so it is the default value of soundAction.
			/// </summary>
			Play,Stop,PlayQueued
		}
		#endregion

		#region inspector_fields
		[SerializeField]protected string keyName;
		[SerializeField]protected AudioClip audioClip;
		[SerializeField]protected bool isMusic;
		[SerializeField]protected bool loop;
		[SerializeField]protected SoundEventAction soundAction;
		[SerializeField]protected AudioChannel.ChannelType audioChannel;
		[SerializeField]protected float timeDelay;
		[SerializeField]protected bool ignoreCurrentMusic;
		#endregion
		/// <summary>
		/// Needed for serialization; every field keeps its default value.
		/// </summary>
		public SoundEvent(){}
		/// <summary>
		/// soundAction and timeDelay are not set here, so they stay at Play and 0.
		/// </summary>
		public SoundEvent(string _keyName, AudioClip _audioClip,
			bool _isMusic, bool _loop, AudioChannel.ChannelType _audioChannel,
			bool _ignoreCurrentMusic)
		{
			keyName = _keyName;
			audioClip = _audioClip;
			isMusic = _isMusic;
			loop = _loop;
			audioChannel = _audioChannel;
			ignoreCurrentMusic = _ignoreCurrentMusic;
		}
		#region properties
		public string KeyName {
			get {
				return keyName;
			}
			set {
				keyName = value;
			}
		}
		public AudioClip AudioClip {
			get {
				return audioClip;
			}
			set {
				audioClip = value;
			}
		}
		public bool IsMusic {
			get {
				return isMusic;
			}
			set {
				isMusic = value;
			}
		}
		public bool Loop {
			get {
				return loop;
			}
			set {
				loop = value;
			}
		}
		
		public SoundEventAction SoundAction {
			get {
				return soundAction;
			}
			set {
				soundAction = value;
			}
		}
		public AudioChannel.ChannelType AudioChannel {
			get {
				return audioChannel;
			}
			set {
				audioChannel = value;
			}
		}
		#endregion
		public float TimeDelay {
			get {
				return timeDelay;
			}
			set {
				timeDelay = value;
			}
		}
		public bool IgnoreCurrentMusic {
			get {
				return ignoreCurrentMusic;
			}
			set {
				ignoreCurrentMusic = value;
			}
		}
	}
}
