/*
 * Fires a named audio event through AudioEventsBroadcaster startDelay seconds after the object
 * starts, repeats it every startDelay seconds if loop is set, and can send a matching stop when
 * the object is destroyed. 3D events are tied to the AudioSource when one exists, otherwise to the
 * GameObject.
 */
using UnityEngine;
using System.Collections;

namespace ObnoNex.Audio
{
	public class AudioSourceEventSender : MonoBehaviour {

		[Space(5)]
		[Header("3D Sound Event Name")]
		public string eventName;
		public float startDelay;
		public bool playOnStart = true;
		public bool loop;
		public bool stopOnDestry;
		public bool sendAs3DSound;

		private AudioSource audioSource;

		void Awake ()
		{
			audioSource = GetComponent<AudioSource> ();
		}

		// Use this for initialization
		void Start () 
		{
			if (playOnStart)
			{
				StartCoroutine(SendDelayed());
			}
		}

		void OnDestroy()
		{
			StopAllCoroutines ();
			if (stopOnDestry)
			{
				if (sendAs3DSound)
				{
					if (audioSource != null)
					{
						AudioEventsBroadcaster.Send3DAudioEvent(eventName + "_Stop", audioSource);
					}
					else
					{
						// Without an AudioSource, the stop is sent as a PLAY of the "_Stop" event.
						// The non-3D branch instead sends STOP for the original name.
						AudioEventsBroadcaster.Send3DAudioEvent(eventName + "_Stop", this.gameObject, MasterSoundManager.EventOption.PLAY);
					}
				}
				else
				{
					AudioEventsBroadcaster.SendAudioEvent(eventName, MasterSoundManager.EventOption.STOP, null);
				}
			}
		}

		void SendEvent()
		{
			if (sendAs3DSound)
			{
				if (audioSource != null)
				{
					AudioEventsBroadcaster.Send3DAudioEvent(eventName, audioSource);
				}
				else
				{
					AudioEventsBroadcaster.Send3DAudioEvent(eventName, this.gameObject, MasterSoundManager.EventOption.PLAY);
				}
			}
			else
			{
				AudioEventsBroadcaster.SendAudioEvent(eventName, MasterSoundManager.EventOption.PLAY, null);
			}
		}

		IEnumerator SendDelayed()
		{
			yield return new WaitForSeconds (startDelay);
			SendEvent();
			if (loop)
			{
				// Each pass starts the next one, and StopAllCoroutines in OnDestroy ends the
				// chain.
				StartCoroutine (SendDelayed ());
			}
		}
	}
}
