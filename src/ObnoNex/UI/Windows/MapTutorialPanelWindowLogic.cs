/*
 * Continue goes back one window. When the MapTutorialPopup window hides while the CurrentTutorial
 * preference is non-zero, OnTutorialNextStep is raised.
 */
using System;
using ElmeNex.Core.Utils;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
	public class MapTutorialPanelWindowLogic : RenneZoWindowLogic
	{
		public static event Action OnTutorialNextStep;

		public void Continue()
		{
			Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
		}

		protected override void WindowHidden(Window window)
		{
			base.WindowHidden(window);
			if (window.WindowId == WindowId.MapTutorialPopup && PlayerPrefs.GetInt("CurrentTutorial") != 0 && MapTutorialPanelWindowLogic.OnTutorialNextStep != null)
			{
				MapTutorialPanelWindowLogic.OnTutorialNextStep();
			}
		}
	}
}
