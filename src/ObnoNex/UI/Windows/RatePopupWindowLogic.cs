/*
 * Rate popup logic: Awake copies the configurable title, description and button texts into
 * whichever text references are set.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using ObnoNex.UI.Windows;
using System;

namespace ObnoNex.UI.Windows
{
	public class RatePopupWindowLogic : RenneZoWindowLogic
	{
		[Header("References")]
		public TextMeshProUGUI title;
		public Text description;
		public TextMeshProUGUI button;

		private Action pendingExitAction = null;

		[Header("Texts")]
		public string titleText = "Rate The App";
		public string descriptionText = "Are you having fun? Please, take a moment to rate the app.";
		public string buttonText = "Rate!";

		private void Awake()
		{
			if (title != null)
			{
				title.text = titleText;
			}

			if (description != null)
			{
				description.text = descriptionText;
			}

			if (button != null)
			{
				button.text = buttonText;
			}
		}

		public void YesButtonAction()
		{
			// The rating URL is opened first, then the window manager navigates back to close this
			// popup.
			AppRater.OpenRateUrl();
			ElmeNex.Core.Utils.Singleton<WindowManager>.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
		}

        protected override void WindowHidden(Window window)
		{
            base.WindowHidden(window);
		}
	}
}
