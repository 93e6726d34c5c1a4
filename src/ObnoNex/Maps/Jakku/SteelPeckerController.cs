/*
 * Keeps a shadow hidden from Awake until OnLand; LaunchTriggerEvent acts only on trigger 0,
 * sending the bite audio event and playing sparks, and ignores every other value.
 */
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
		public class SteelPeckerController : MonoBehaviour
		{
				public ParticleSystem spark;
				public GameObject shadow;

				public string biteAudioEvent = "JakkuLayout_Pecker_bite";

				void Awake ()
				{
						shadow.SetActive (false);
				}

				public void OnLand ()
				{
						shadow.SetActive (true);
				}

				public void LaunchTriggerEvent (int trigger)
				{
						if (trigger == 0) {
								AudioEventsBroadcaster.Send3DAudioEvent (biteAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);
								spark.Play (true);
						}
				}
		}
}
