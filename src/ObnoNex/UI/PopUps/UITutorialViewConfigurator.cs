/*
 * Drives a tutorial popup from the first parameter of its window configuration. That parameter is
 * either a UITutorialViewConfiguration or a bare text key, which becomes a configuration with a
 * continue button. DynamicConfigure sets the localized text and continue button, stores an
 * optional item pair for LoadItem, shows a hand-and-hole pointer at a viewport position and stores
 * tutorial-button settings. ActivateTutorialButton uses those settings, running from Start when
 * requested or being called later; it hands fillForButtonsContent to a scene TutorialButton and
 * closes the popup on any failure. ClosePopup hides the pointer and exits through the panel logic
 * or the WindowManager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using UnityEngine.Events;

namespace ObnoNex.UI.PopUps
{
    /// <summary>
    /// Window view configurator of the UITutorialWindow.
    /// </summary>
    public class UITutorialViewConfigurator : WindowViewConfigurator
    {
        #region Inspector Properties

		// Properties
		[Space(5)]
		[Header("References")]
        public Text tutorialText;

		public GameObject tutorialTextPanel;
		public RawImage background;

		public GameObject continueButton;

		public GameObject handPlaceholder;
		public GameObject handGameObject;
		public GameObject handContent;
		public Image handHoleImage;
		/// <summary>
		/// Seconds after AutoStopHelperHand hides the hand before it is shown again; zero or less
		/// keeps it hidden.
		/// </summary>
		public float handAutoStartTime = 5.0f;

		public bool handStopAfterTouch;

		public RectTransform itemTransform;
		public Transform itemDestination;

		public Transform fillForButtonsContent;
		#endregion

		#region Public Properties

		/// <summary>
		/// ShowHandHelper sets this true when a handPlaceholder exists; both the auto-stop and the
		/// delayed re-show check it.
		/// </summary>
		public bool helperHandPlaying;

		#endregion

		TutorialButton tutorialButton;
		public TutorialButton TutorialButton {get{return tutorialButton;}}
		/// <summary>
		/// Stored item pair: entry 0 is the resource path that LoadItem loads, and entry 1 must
		/// also be non-empty; at least two entries are required.
		/// </summary>
		string[] item = null;
		bool activateTutorialButtonOnInit = false;
		/// <summary>
		/// DynamicConfigure copies these from the configuration, and ActivateTutorialButton reads
		/// them later.
		/// </summary>
		string tutorialButtonId;
		int tutorialButtonIndex;
		bool tutorialButtonIgnoreButtonAction;
		bool tutorialButton_hasHandHelper;
		Vector2 tutorialButton_handOffsetPosition;
		float tutorialButton_handRotation;

		void Start()
		{
			// Runs the button hookup only when DynamicConfigure asked for activation on init.
			if (activateTutorialButtonOnInit)
				ActivateTutorialButton();
		}

		protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            // Null or empty parameters leave the view as it is.
            if (configuration == null || configuration.parameters == null || configuration.parameters.Count == 0)
                return;

            UITutorialViewConfiguration uITutorialViewConfiguration = configuration.parameters[0] as UITutorialViewConfiguration;
            // The board's tutorials (TutorialInfo, TutorialMatch, TutorialPowerUp) give their text key first, as a string.
            if (uITutorialViewConfiguration == null && configuration.parameters[0] is string)
                uITutorialViewConfiguration = new UITutorialViewConfiguration { text = (string)configuration.parameters[0], hasContinueButton = true };
            if(uITutorialViewConfiguration == null)
                return;
            
            // A null text leaves the text untouched, while an empty one hides both the text and
            // its panel.
            if (uITutorialViewConfiguration.text != null && tutorialText != null)
			{
				string textId = uITutorialViewConfiguration.text;
                if (!string.IsNullOrEmpty(textId))
                {
                    tutorialText.text = Singleton<DordaTo>.Instance.localization.Get(textId);
                    tutorialText.enabled = true;

					if (tutorialTextPanel != null)
						tutorialTextPanel.SetActive(true);  
                }
                else
                {
                    tutorialText.enabled = false;

					if (tutorialTextPanel != null)
						tutorialTextPanel.SetActive(false); 
                }
            }

			if (continueButton != null)
			{
				// This only hides the button; when hasContinueButton is true the button keeps its
				// current state.
				bool hasContinueButton = uITutorialViewConfiguration.hasContinueButton;
				if(!hasContinueButton)
					continueButton.SetActive(false);
			}

			// Kept only when an itemTransform exists to host the loaded object; nothing loads
			// until LoadItem runs.
			if(uITutorialViewConfiguration.itemBundle != null &&  itemTransform != null)
				item = uITutorialViewConfiguration.itemBundle;
			
			if(uITutorialViewConfiguration.hasHoleOrHandHelper)
			{
				var handViewportPosition = uITutorialViewConfiguration.handViewportPosition;
				var hideHand = uITutorialViewConfiguration.hideHand;
				var hideHole = uITutorialViewConfiguration.hideHole;
				var scale = uITutorialViewConfiguration.handHoleFactorScale;
				var rotation = uITutorialViewConfiguration.handRotation;

				ShowHandHelper(handViewportPosition, hideHand, hideHole, scale, rotation);
			}

			if(!string.IsNullOrEmpty(uITutorialViewConfiguration.tutorialButtonId))
			{
				// Without fillForButtonsContent the button settings are dropped. Unless activation
				// on init is requested, the fill content stays hidden until ActivateTutorialButton
				// runs.
				if(fillForButtonsContent != null)
				{
					tutorialButtonId = uITutorialViewConfiguration.tutorialButtonId;
					tutorialButtonIndex = uITutorialViewConfiguration.tutorialButtonIdIndex;
					tutorialButtonIgnoreButtonAction = uITutorialViewConfiguration.tutorialButtonIgnoreButtonAction;
					tutorialButton_hasHandHelper = uITutorialViewConfiguration.tutorialButton_hasHandHelper;
					tutorialButton_handOffsetPosition = uITutorialViewConfiguration.tutorialButton_handOffsetPosition;
					tutorialButton_handRotation = uITutorialViewConfiguration.tutorialButton_handRotation;
					if(uITutorialViewConfiguration.activateTutorialButtonOnInit)
						activateTutorialButtonOnInit = true;
					else
						fillForButtonsContent.gameObject.SetActive(false);
				}
			}
        }

		public void AutoStopHelperHand()
		{
			// Acts only when auto-stop is enabled and the helper is showing.
			if(!handStopAfterTouch)
				return;
			
			if(!helperHandPlaying)
				return;
			
			if(handGameObject == null)
				return;
			
			handGameObject.SetActive(false);

			// With the default of 5 seconds, the hand reappears 5 s later if helperHandPlaying is
			// still true.
			if(handAutoStartTime > 0)
				StartCoroutine(AutoStartHelperHand());
		}

		public void LoadItem()
		{
			if(item == null)
				return;
			
			string name = item[0];
			string bundle = item[1];

			// Loading starts only when neither entry equals the empty string.
			if(name != string.Empty && bundle != string.Empty)
				StartCoroutine(LoadBundleItem (name, bundle));
		}

		public void ActivateTutorialButton()
		{
			// Every failure path below hides the fill content and closes the popup, so a missing
			// button ends this tutorial popup.
			if(string.IsNullOrEmpty(tutorialButtonId) || fillForButtonsContent == null)
			{
				ClosePopup();
				return;
			}

			fillForButtonsContent.gameObject.SetActive(true);

			var window = this.Window;
			// The window's logic must be a RenneZoWindowLogic.
			var switcher = window.WindowLogic as RenneZoWindowLogic;
			if(switcher == null)
			{
				fillForButtonsContent.gameObject.SetActive(false);
				ClosePopup();
				return;
			}

			// FindGameObjectsWithTag returns only active objects tagged TutorialButton; those
			// whose buttonId matches are collected in the order they are found.
			var buttons = GameObject.FindGameObjectsWithTag("TutorialButton");
			if(buttons == null)
			{
				fillForButtonsContent.gameObject.SetActive(false);
				ClosePopup();
				return;
			}

			List<TutorialButton> tutorialButtons = new List<TutorialButton>();
			for(int i = 0; i < buttons.Length;i++)
			{
				TutorialButton button = buttons[i].GetComponent<TutorialButton>();
				if(button == null)
					continue;

				if(button.buttonId != tutorialButtonId)
					continue;
				
				tutorialButtons.Add(button);
			}

			// tutorialButtonIndex picks among the matches: with three matches, index 1 takes the
			// second one and index 3 fails.
			if(tutorialButtonIndex < 0 || tutorialButtonIndex >= tutorialButtons.Count)
			{
				fillForButtonsContent.gameObject.SetActive(false);
				ClosePopup();
				return;
			}

			tutorialButton = tutorialButtons[tutorialButtonIndex];
			if(tutorialButton == null)
			{
				fillForButtonsContent.gameObject.SetActive(false);
				ClosePopup();
				return;
			}

			// ApplyChange receives the fill content and ClosePopup as a callback; a false result
			// is treated like a missing button.
			bool allowClosePopup = tutorialButton.ApplyChange(fillForButtonsContent, ClosePopup);
			if(!allowClosePopup)
			{
				fillForButtonsContent.gameObject.SetActive(false);
				ClosePopup();
				return;
			}

			if(tutorialButton_hasHandHelper)
			{
				// The button's pointer uses the computed viewport position, no hole, unit scale
				// and the configured rotation.
				var handViewportPosition = GetTutorialButtonHandViewportPosition(tutorialButton);
				var hideHand = false;
				var hideHole = true;
				var scale = Vector2.one;
				float rotation = tutorialButton_handRotation;

				ShowHandHelper(handViewportPosition, hideHand, hideHole, scale, rotation);
			}

			if(continueButton != null)
			{
				// The continue button is shown only when tutorialButtonIgnoreButtonAction is true;
				// otherwise it is hidden.
				continueButton.SetActive(tutorialButtonIgnoreButtonAction);
			}
		}

		public void HideFillForButtons()
		{
			if(fillForButtonsContent == null)
				return;
			
			// Disables only the Image on the fill content, so the object and its children stay
			// active.
			var image = fillForButtonsContent.gameObject.GetComponent<Image>();
			if(image == null)
				return;

			image.enabled = false;
		}

		#region Private Methods

		IEnumerator LoadBundleItem(string name, string bundle)
		{
			GameObject go = null;

			// Loads by path from Resources, and a missing asset leaves nothing spawned. The
			// instance sits at the origin of itemTransform with unit scale and is named after the
			// path.
			go = Resources.Load(name) as GameObject;

			if(go != null)
			{
				go = GameObject.Instantiate(go, itemTransform) as GameObject;
				go.transform.localPosition = Vector3.zero;
				go.transform.localScale = Vector3.one;
				go.name = name;
			}

			yield return null;
		}

		IEnumerator AutoStartHelperHand()
		{
			yield return new WaitForSeconds(handAutoStartTime);
			
			// The flag is checked again after the wait, so a helper marked as stopped in the
			// meantime stays hidden.
			if(helperHandPlaying)
				handGameObject.SetActive(true);
		}

		void ShowHandHelper(Vector3 handViewportPosition, bool hideHand, bool hideHole, Vector2 handHoleFactorScale, float rotation)
		{
			if(handPlaceholder != null)
			{
				var canvasCamera = Singleton<WindowManager>.Instance.Canvas.worldCamera;

				// Viewport coordinates run from 0 to 1, so (0.5, 0.5) places the placeholder at
				// the camera's centre; the placeholder keeps its own z.
				Vector3 viewportPosition = canvasCamera.ViewportToWorldPoint(handViewportPosition);

				handPlaceholder.transform.position = new Vector3(viewportPosition.x,viewportPosition.y, handPlaceholder.transform.position.z);

				handPlaceholder.SetActive(true);

				helperHandPlaying = true;
			}

			if(handGameObject != null)
			{
				if (hideHand)
					handGameObject.SetActive(false);
				else
					handGameObject.SetActive(true);
			}

			if (!hideHole) 
			{
				// The hole appears and is scaled only when it is not hidden.
				if(handHoleImage != null)
					handHoleImage.gameObject.SetActive(true);

				ScaleHandHole(handHoleFactorScale);
			}
			else if(handHoleImage != null)
				handHoleImage.gameObject.SetActive(false);

			SetZRotationHandContent(rotation);
		}

		void ScaleHandHole(Vector2 scaleFactor)
		{
			if(handHoleImage == null)
				return;
			
			// Multiplies the current scale, so calls compound: a factor of (2, 2) applied twice
			// turns scale 1 into 4. The z scale is left unchanged.
			Vector3 scale = new Vector3(handHoleImage.transform.localScale.x * scaleFactor.x, handHoleImage.transform.localScale.y * scaleFactor.y, handHoleImage.transform.localScale.z);

			handHoleImage.transform.localScale = scale;
		}

		void SetZRotationHandContent(float rotation)
		{
			if(handContent == null)
				return;
			
			// Replaces only the z angle and keeps x and y.
			Vector3 euler = new Vector3(handContent.transform.localEulerAngles.x, handContent.transform.localEulerAngles.y, rotation);

			handContent.transform.localEulerAngles = euler;
		}

		Vector3 GetTutorialButtonHandViewportPosition(TutorialButton tutorialButton)
		{
			if(tutorialButton == null)
				return Vector3.zero;

			var canvasCamera = Singleton<WindowManager>.Instance.Canvas.worldCamera;
			Vector3 result;
			// A handPoint takes precedence. Otherwise the button's viewport point plus the offset
			// is used; for example, (0.5, 0.5) with offset (0.05, -0.1) gives (0.55, 0.4).
			if(tutorialButton.handPoint!= null)
			{
				result = canvasCamera.WorldToViewportPoint(tutorialButton.handPoint.position);
			}
			else
			{
				var tutorialButtonGameObject = tutorialButton.gameObject;
				if(tutorialButtonGameObject == null)
					return Vector3.zero;

				var tutorialButtonViewportPoint = canvasCamera.WorldToViewportPoint(tutorialButtonGameObject.transform.position);
				result = new Vector3(tutorialButtonViewportPoint.x + tutorialButton_handOffsetPosition.x, tutorialButtonViewportPoint.y + tutorialButton_handOffsetPosition.y, this.transform.position.z);
			}
			return result;
		}

		void HideHandHelper()
		{
			if(handPlaceholder != null)
			{
				handPlaceholder.SetActive(false);
			}

			if(handGameObject != null)
				handGameObject.SetActive(false);

			if(handHoleImage != null)
				handHoleImage.gameObject.SetActive(false);
		}

		void ClosePopup()
		{ 
			// The pointer parts are hidden before the window closes.
			HideHandHelper();

			var window = this.Window;
			// A TutorialPanelWindowLogic exits through its ExitButton; any other window is closed
			// by id through the WindowManager once it is ready.
			var windowTutorialPanel = GetTutorialPanelWindowLogic();
			if(windowTutorialPanel != null)
			{
				windowTutorialPanel.ExitButton();
			}
			else
			{
				Singleton<WindowManager>.Instance.ClosePopup (window.WindowId, NavigationActionPriority.ExecuteWhenReady);
			}
		}

		TutorialPanelWindowLogic GetTutorialPanelWindowLogic()
		{
			// Returns null when the window is not active or its logic is of another type.
			Window popUp = Singleton<WindowManager>.Instance.GetActiveWindow(this.Window.WindowId);
			if (popUp == null)
				return null;

			var switcher = popUp.WindowLogic as TutorialPanelWindowLogic;
			if(switcher == null)
				return null;
			
			return switcher;
		}

		#endregion
	}
}
