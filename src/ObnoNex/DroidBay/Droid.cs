/*
 * Drives a droid's Animator and beeps through animator bools and audio events. EnterScreen and
 * ExitScreen toggle the "Enter" bool. GoForward and GoBack toggle "GoToTable", and isForward makes
 * a repeated call in the same direction do nothing. Beeps are sent by event name to
 * AudioEventsBroadcaster, either picked at random from the serialized list or a fixed back beep.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using DG.Tweening;

namespace ObnoNex.DroidBay
{
	public class Droid : MonoBehaviour
	{
		#region Serialized Variables
		[Space(5), Header("References")]
        [SerializeField]
        protected Animator animator = null;
        [SerializeField]
        protected string[] droidBeepAudioEvents = null;

		public GameObject projectorPoint = null;
        public Transform droidTransform;

        private bool isForward = false;
		#endregion

		#region MonoBehaviour Methods
		private void Start() { }
		private void OnDestroy()
        {
            this.StopAllCoroutines();
        }
		#endregion


		#region Public Methods

        public void EnterScreen() 
        {
            animator.SetBool("Enter", true);
		}
		public void ExitScreen() 
        {
            animator.SetBool("Enter", false);
		}

        public void PlayRandomBeep()
        {
            if (droidBeepAudioEvents != null && droidBeepAudioEvents.Length > 0)
            {
                // Random.Range with int arguments excludes its maximum, so the index stays within
                // the array; for example, a Length of 3 yields 0, 1 or 2.
                AudioEventsBroadcaster.SendAudioEvent(droidBeepAudioEvents[UnityEngine.Random.Range(0, droidBeepAudioEvents.Length)],MasterSoundManager.EventOption.PLAY,null);
            }
        }

        public void PlayBackBeep()
        {
                AudioEventsBroadcaster.SendAudioEvent("DroidBay_BB8_Droid_Back", MasterSoundManager.EventOption.PLAY, null);
        }

		public void OnOutAnimationEnded() { }

        public void GoForward()
        {
            if (isForward) return;
            animator.SetBool("GoToTable", true);
            isForward = true;
        }

        public void GoBack()
        {
            if (!isForward)
            {
                return;
            }
            animator.SetBool("GoToTable", false);
            isForward = false;
        }

		#endregion

	}
}
