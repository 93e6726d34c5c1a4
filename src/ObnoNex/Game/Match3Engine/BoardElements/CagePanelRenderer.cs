/*
 * Groups inspector references for a cage panel's visuals: an animator, a sliced sprite, nine
 * anchor transforms for corners, edges and centre, and one particle system per corner.
 */
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.BoardElements
{
	public class CagePanelRenderer: MonoBehaviour
	{
		[Space(5),Header("References")]
		public Animator myAnimator;
		public tk2dSlicedSprite graphicTransform;
		public Transform cornerUpLeft;
		public Transform cornerUpRight;
		public Transform cornerDownLeft;
		public Transform cornerDownRight;
		public Transform cornerUp;
		public Transform cornerDown;
		public Transform cornerLeft;
		public Transform cornerRight;
		public Transform cornerCenter;
		
		public ParticleSystem particleUpLeft;
		public ParticleSystem particleUpRight;
		public ParticleSystem particleDownLeft;
		public ParticleSystem particleDownRight;
		

		public void InitComponent ()
		{
		}

		void OnDestroy ()
		{
			
		}	
	}
}
