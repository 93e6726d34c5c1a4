namespace ElmeNex.Engine.Audio
{
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.Audio;

	///<summary>
	/// The AudioSources of one channel. A sound takes a source of the pool that is not playing, or a new one made
	/// under this object, and every source of the pool plays through the channel's mixer group.
	///</summary>
	public class AudioPoolManager : MonoBehaviour
	{
		public class AudioSourcePool
		{
			protected Transform owner;
			protected AudioMixerGroup mixerGroup;
			protected List<AudioSource> sources = new List<AudioSource>();

			public AudioSourcePool(Transform _owner, AudioMixerGroup _mixerGroup)
			{
				owner = _owner;
				mixerGroup = _mixerGroup;
			}

			public List<AudioSource> Sources
			{
				get { return sources; }
			}

			/// <summary>
			/// The first source holding this clip; with onlyPlaying, the first one still playing it, or null.
			/// </summary>
			public AudioSource FindAudioSourceForClip(AudioClip clip, bool onlyPlaying)
			{
				foreach (AudioSource source in sources)
				{
					if (source != null && source.clip == clip && (!onlyPlaying || source.isPlaying))
					{
						return source;
					}
				}
				return null;
			}

			public AudioSource GetFreeAudioSource()
			{
				foreach (AudioSource source in sources)
				{
					if (source != null && !source.isPlaying)
					{
						return source;
					}
				}
				GameObject go = new GameObject(owner.name + "_Source" + sources.Count);
				go.transform.SetParent(owner, false);
				AudioSource newSource = go.AddComponent<AudioSource>();
				newSource.outputAudioMixerGroup = mixerGroup;
				sources.Add(newSource);
				return newSource;
			}
		}

		protected AudioSourcePool generalPool;

		public AudioSourcePool GeneralPool
		{
			get
			{
				if (generalPool == null)
				{
					generalPool = new AudioSourcePool(transform, null);
				}
				return generalPool;
			}
		}

		public void Init(AudioMixerGroup _mixerGroup)
		{
			generalPool = new AudioSourcePool(transform, _mixerGroup);
		}

		public AudioSource PlaySound(AudioClip _clip, bool _loop, GameObject _whoPlays)
		{
			return PlaySound(_clip, 1.0f, 500.0f, 1.0f, (AudioSource)null, Vector3.zero, 1.0f, _loop, _whoPlays);
		}

		/// <summary>
		/// Plays on _audioSource when one is given, else on a free source of the pool placed at _position (or at
		/// _whoPlays when given). Returns the source that plays.
		/// </summary>
		public AudioSource PlaySound(AudioClip _clip, float _pitch, float _maxDistance, float _minDistance, AudioSource _audioSource, Vector3 _position, float _volume, bool _loop, GameObject _whoPlays)
		{
			AudioSource source = _audioSource;
			if (source == null)
			{
				source = GeneralPool.GetFreeAudioSource();
				source.transform.position = (_whoPlays != null) ? _whoPlays.transform.position : _position;
			}
			source.clip = _clip;
			source.pitch = _pitch;
			source.maxDistance = _maxDistance;
			source.minDistance = _minDistance;
			source.volume = _volume;
			source.loop = _loop;
			source.Play();
			return source;
		}
	}
}
