/*
 * Advances a wrapping index over droidCombosAudioEvents on each combo request, and stops its
 * coroutines when destroyed.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

namespace ObnoNex.Audio
{
	public class SWMatch3BoardAudioLibrary : Match3BoardAudioLibrary
	{				

		public string[] droidCombosAudioEvents;
		private int droidAudioIndex;

		public override void ReproduceComboClip (int combo)
		{
			// The reset comes before the increment, so with three entries the index runs 1, 2, 3,
			// then 1 again.
			if (droidAudioIndex >= droidCombosAudioEvents.Length)
				droidAudioIndex = 0;
			
			droidAudioIndex++;
		}

		void OnDestroy ()
		{
			StopAllCoroutines();
		}		
	}
}
