namespace ElmeNex.Engine.Audio
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;

	///<summary>
	/// The music channel's pool: a new track fades in while the tracks playing fade out and stop. Fades run on
	/// unscaled time, so music keeps changing while the game is paused.
	///</summary>
	public class MusicPoolManager : AudioPoolManager
	{
		protected Dictionary<AudioSource, Coroutine> fades = new Dictionary<AudioSource, Coroutine>();

		/// <summary>
		/// A track already playing is kept (and brought back up if it was fading out) instead of starting again.
		/// With _ignoreCurrentMusic the other tracks go on playing.
		/// </summary>
		public AudioSource MusicFadeIn(AudioClip _newClip, float _fadeLength, bool _loop, bool _ignoreCurrentMusic = false)
		{
			AudioSource source = GeneralPool.FindAudioSourceForClip(_newClip, true);
			if (!_ignoreCurrentMusic)
			{
				foreach (AudioSource other in GeneralPool.Sources)
				{
					if (other != source && other != null && other.isPlaying)
					{
						Fade(other, 0f, _fadeLength, true);
					}
				}
			}
			if (source == null)
			{
				source = PlaySound(_newClip, 1.0f, 500.0f, 1.0f, (AudioSource)null, Vector3.zero, 0f, _loop, null);
			}
			source.loop = _loop;
			Fade(source, 1f, _fadeLength, false);
			return source;
		}

		public void AllMusicFadeOut(float _fadeLength)
		{
			foreach (AudioSource source in GeneralPool.Sources)
			{
				if (source != null && source.isPlaying)
				{
					Fade(source, 0f, _fadeLength, true);
				}
			}
		}

		/// <summary>
		/// A new fade of a source replaces the one it had.
		/// </summary>
		protected void Fade(AudioSource source, float to, float length, bool stopAtEnd)
		{
			Coroutine running;
			if (fades.TryGetValue(source, out running))
			{
				StopCoroutine(running);
			}
			fades[source] = StartCoroutine(DoFade(source, to, length, stopAtEnd));
		}

		protected IEnumerator DoFade(AudioSource source, float to, float length, bool stopAtEnd)
		{
			float from = source.volume;
			float time = 0f;
			while (time < length)
			{
				source.volume = Mathf.Lerp(from, to, time / length);
				yield return null;
				time += Time.unscaledDeltaTime;
			}
			source.volume = to;
			if (stopAtEnd)
			{
				source.Stop();
			}
		}
	}
}
