/*
 * Plays sand particles with alternating worm audio events, and shows or hides a shadow object.
 */
using UnityEngine;

namespace ObnoNex.Maps.Jakku
{
		public class NightwatcherWormController : MonoBehaviour
		{
				[HeaderAttribute ("")]
				public ParticleSystem sandParticle;
				public GameObject shadow;

				public string wormInAudioEvent = "JakkuLayout_Worm_in";
				public string wormOutAudioEvent = "JakkuLayout_Worm_out";

				private bool wormInAnim = true;

				public void EmitParticle ()
				{
						sandParticle.Play (true);

						// wormInAnim starts true, so successive calls send in, out, in and so on,
						// however much time passes between them.
						if (wormInAnim) {
								AudioEventsBroadcaster.Send3DAudioEvent (wormInAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);
						} else {
								AudioEventsBroadcaster.Send3DAudioEvent (wormOutAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);
						}
						wormInAnim = !wormInAnim;
				}

				public void ShowShadow ()
				{
						shadow.SetActive (true);
				}

				public void HideShadow ()
				{
						shadow.SetActive (false);
				}
		}
}
