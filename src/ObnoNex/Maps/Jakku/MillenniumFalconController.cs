/*
 * Holds the steps of a ship departure as separate public calls: TakeOff starts the animations,
 * locks map input and changes the current DroidBayWindow, while the other methods toggle
 * particles, the engine glow and visibility or report completion to the CinematicActor.
 */
using System.Collections;
using UnityEngine;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;

namespace ObnoNex.Maps.Jakku
{
		public class MillenniumFalconController : MonoBehaviour
		{
				public Animator ship;
				public Animator shadow;
				public Animator cloth;
				public ParticleSystem sandParticle;

				public float waitTimeUntilNextPlanetPopup = 1f;

				public GlowLooper glowLooper;

				CinematicActor cinematicActor;

				public void Start ()
				{
						cinematicActor = GetComponent<CinematicActor> ();
						// The engine glow stays hidden until StartEngine re-enables its renderer.
						glowLooper._renderer.enabled = false;
				}

				void OnDestroy ()
				{
						StopAllCoroutines ();
				}

				public void TakeOff ()
				{
						ship.SetTrigger ("TakeOff");
						shadow.SetTrigger ("TakeOff");
						cloth.SetTrigger ("TakeOff");
						// Adds one lock to MapFSM's input counter, with no matching EnableInput in
						// this class.
						MapFSM.Instance.DisableInput (this);
						(WindowManager.Instance.CurrentWindow.WindowViewConfigurator as UI.Windows.DroidBayWindow).DisableTopButtons (this);
						(WindowManager.Instance.CurrentWindow.WindowViewConfigurator as UI.Windows.DroidBayWindow).HideMissionPopup (false);
				}

				public void ShowCommingSoon ()
				{
						cinematicActor.CallToOnActionCompleted ();
				}

				protected IEnumerator WaitAndShowCommingSoon ()
				{
						// Only waits when run through StartCoroutine; ShowCommingSoon reports
						// completion at once.
						yield return new WaitForSeconds (waitTimeUntilNextPlanetPopup);
						cinematicActor.CallToOnActionCompleted ();
				}

				public void PlayParticle ()
				{
						sandParticle.Play (true);
				}

				public void StopParticle ()
				{
						sandParticle.Stop ();
				}

				public void StartEngine ()
				{
						glowLooper._renderer.enabled = true;
						glowLooper.InitComponent ();
				}

				public void Disable ()
				{
						ship.gameObject.SetActive (false);
						shadow.gameObject.SetActive (false);
				}
		}
}
