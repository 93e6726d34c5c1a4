/*
 * Hides every renderer of a character dialogue object when it starts, and plays its exit animation
 * and particles on request. If no renderers were assigned in the inspector, Start takes them from
 * the child objects before turning each one off.
 */
using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.DroidBay;

namespace ObnoNex.UI.PopUps
{
	public class CharacterDialogueController : MonoBehaviour
	{
		public Animator animator;
		public ParticleSystem particle;

		public Renderer[] myRenderer;

		void Start ()
		{
			DisableAllRenderers();
		}

		private void DisableAllRenderers ()
		{

			if (myRenderer == null || myRenderer.Length == 0)
			{
				myRenderer = GetComponentsInChildren<Renderer> ();
			}

			if (myRenderer != null && myRenderer.Length > 0)
			{
				foreach (Renderer rend in myRenderer) 
				{
					rend.enabled = false;
				}
			}
		}

		public void Disappear()
		{
			animator.SetTrigger("Exit");
			particle.Play(true);
		}
	}
}
