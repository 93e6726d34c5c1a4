/*
 * Toggles a set of objects by screen shape. Landscape screens turn them on when enableOnLandscape
 * is true, and portrait screens turn them on when it is false. The check runs in Start and again
 * on each OrientationListener change.
 */
using UnityEngine;

namespace ObnoNex.UI
{
	public class EnableOnAspectRatio : MonoBehaviour
	{
		public bool enableOnLandscape;
		public GameObject[] objects;

		void Start()
		{
			OrientationListener.OnOrientationChanged += this.HandleOnOrientationChanged;
			this.EnableObjectOnAspectRatio();
		}

		private void EnableObjectOnAspectRatio()
		{
			//if portrait
			if(Screen.height > Screen.width)
			{
				foreach(GameObject go in objects)
				{
					go.SetActive(!this.enableOnLandscape);
				}
			}
			else
			{
				foreach (GameObject go in objects)
				{
					go.SetActive(this.enableOnLandscape);
				}
			}
		}

		private void HandleOnOrientationChanged(ScreenOrientation newOrientation)
		{
			this.EnableObjectOnAspectRatio();
		}

		private void OnDestroy()
		{
			OrientationListener.OnOrientationChanged -= this.HandleOnOrientationChanged;
		}
	}
}
