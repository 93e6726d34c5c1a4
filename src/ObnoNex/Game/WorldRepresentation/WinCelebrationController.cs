/*
 * Plays a win celebration. On Awake it passes the blackboard difficulty to the animator as an
 * integer. The object then destroys itself ten seconds after Start. EnableRender, StartFire and
 * StopFire are public hooks: one shows the renderer, and the other two start or stop the fire
 * particles, with StartFire also sending a 3D audio event.
 */
namespace ObnoNex.Game.WorldRepresentation
{
    using System.Collections.Generic;
    using System.Collections;
    using ObnoNex;
	using ObnoNex.AppManager;
	using ObnoNex.blackBoard;
    using UnityEngine;

    public class WinCelebrationController : MonoBehaviour
    {
        [Space(5f)]
        [Header("References and config")]
        public Animator myAnimator;
        public Renderer bb8Renderer;
        public ParticleSystem fireParticle;
        public string endOfFreeFallTrigger = "DoLighter";
        public string difficultyParameter = "WinType";
        public string fireAudioEvent = "UI_FreeFall_BB8";

		void Awake() {
			// The enum value is cast to int so it can drive an integer animator parameter
			// selecting the win type.
			var difficulty = (int)ObnoNex.blackBoard.BlackBoard.Instance.Difficulty;
			myAnimator.SetInteger( difficultyParameter, difficulty );
		}

        private void OnDestroy()
        {
            this.StopAllCoroutines();
        }
 

        // Autodestroy 10s later
        private void Start()
        {
            StartCoroutine(AutoDestroy());
        }

        private IEnumerator AutoDestroy()
        {
            yield return new WaitForSeconds(10f);
            Destroy(gameObject);
        }


        public void EnableRender()
        {
            bb8Renderer.enabled = true;
        }

        public void StartFire()
        {
            AudioEventsBroadcaster.Send3DAudioEvent(fireAudioEvent, gameObject, MasterSoundManager.EventOption.PLAY);
            // Passing true also plays any child particle systems.
            fireParticle.Play(true);
        }

        public void StopFire()
        {
            fireParticle.Stop(true);
        }
    }
}
