using System.Collections;
using ElmeNex.Core.Utils;
using ElmeNex.Engine.Audio;
using UnityEngine;

namespace ObnoNex.Audio
{
	/// <summary>
	/// Plays one clip on the board channel as often as it is asked, one play after another: the first at once,
	/// each next one after a random delay between minDelay and maxDelay, so many requests in one moment do not
	/// all sound on top of each other.
	/// </summary>
	public class PlayQueue : MonoBehaviour
	{
		protected AudioClip clip;
		protected float minDelay;
		protected float maxDelay;
		protected int pending;
		protected bool playing;

		public AudioClip Clip
		{
			get
			{
				return clip;
			}
		}

		public void InitializePlayQueue(AudioClip _clip, float _minDelay, float _maxDelay)
		{
			clip = _clip;
			minDelay = _minDelay;
			maxDelay = _maxDelay;
		}

		public void PlayQueued()
		{
			pending++;
			if (!playing)
			{
				StartCoroutine(PlayPending());
			}
		}

		protected IEnumerator PlayPending()
		{
			playing = true;
			while (pending > 0)
			{
				pending--;
				Singleton<SoundManager5>.Instance.PlayBoardFx(clip);
				if (pending > 0)
				{
					yield return new WaitForSeconds(Random.Range(minDelay, maxDelay));
				}
			}
			playing = false;
		}
	}
}
