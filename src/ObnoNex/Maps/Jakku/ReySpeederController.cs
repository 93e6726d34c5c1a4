/*
 * Sends the speeder loop audio event through the assigned AudioSource whenever a renderer on this
 * object becomes visible to any camera.
 */
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
		public class ReySpeederController : MonoBehaviour
		{
				[HeaderAttribute("")]
				public AudioSource audioSource;

				void Reset()
				{
						audioSource = GetComponent<AudioSource>();
				}

				void OnBecameVisible()
				{
						AudioEventsBroadcaster.Send3DAudioEvent("JakkuLayout_Speeder_loop", audioSource);
				}
		}
}
