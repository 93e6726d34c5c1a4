/*
 * Raises the static OnVisibleChanged with true or false and itself whenever Unity's visibility
 * callbacks fire for this object.
 */
using System;
using UnityEngine;

namespace ObnoNex.Utils
{
	public class VisibilityBroadcaster : MonoBehaviour
	{
		public static Action<bool,VisibilityBroadcaster> OnVisibleChanged;

		private void OnBecameVisible() {
			if (OnVisibleChanged != null) {
				OnVisibleChanged(true, this);
			}
		}

		private void OnBecameInvisible() {
			if (OnVisibleChanged != null) {
				OnVisibleChanged(false, this);
			}
		}
	}
}
