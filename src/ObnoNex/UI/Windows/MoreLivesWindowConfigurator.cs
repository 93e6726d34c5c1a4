/*
 * Fills the more-lives popup from the health controller. UpdateUI picks the unlimited layout when
 * infinite lives are active and the normal layout otherwise, switching panels, buttons, timers and
 * localized texts. It runs again whenever HealthController reports a change in lives, and Update
 * rewrites the timer label every frame. The static OnShowNoLifesPopup event is raised from one
 * branch of the normal layout.
 */
using ObnoNex.AppManager;
using ObnoNex.HealthSystem;
using ObnoNex.UI.PopUps;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace ObnoNex.UI.Windows
{
	public class MoreLivesWindowConfigurator : VirtualPurchaseWindowConfigurator
	{
		#region Delegates

		public static event Action OnShowNoLifesPopup;

		#endregion

		[Header("References")]
		public Text minutesLabel;
		public Button refillButton;
		public Button unlimitedOkButton;
		public Button fullOkButton;

		public Text lifes_message;
		public TMPro.TextMeshProUGUI unlimitedHeaderText;
		public Text unlimitedHeaderTextNonRomanic;
		public GameObject notFullPanel;
		public GameObject fullPanel;
		public GameObject normalTimer;
		public GameObject unlimitedTimer;

		/// <summary>
		/// Receives the out flag from HealthTimeToString on each Update.
		/// </summary>
		private bool isUnlimitedTime = false;

		/// <summary>
		/// Localization keys that LoadUnlimitedPanel looks up for the header and the message text.
		/// </summary>
		public string unlimitedHeaderKey = "morelivespopup_unlimited_header_1";
		public string unlimitedDescriptionKey = "morelivespopup_unlimited_full_text";

		#region Private Methods

		private void HandleOnTimerReachedZero()
		{
		}

		private void HandleOnLivesValueChanged()
		{
			this.UpdateUI();
		}

		public void UpdateUI()
		{
			bool infiniteLivesActive =
				DordaTo.Instance.healthController.IsInfiniteLivesActive;

			// If is unlimited show unlimied content
			if (infiniteLivesActive)
			{
				this.LoadUnlimitedPanel();
			}
			else // No unlimited  because no unlimited power or because already lives at max
			{
				this.LoadNormalPanel();
			}
		}

		/// <summary>
		/// The unlimited layout reuses notFullPanel but swaps the refill button for an enabled OK
		/// button and the normal timer for the unlimited one. It does not touch fullPanel.
		/// </summary>
		private void LoadUnlimitedPanel()
		{
			this.notFullPanel.SetActive(true);
			this.refillButton.gameObject.SetActive(false);
			this.unlimitedOkButton.gameObject.SetActive(true);
			this.unlimitedOkButton.interactable = true;
			this.normalTimer.SetActive(false);
			this.unlimitedTimer.SetActive(true);

			#region Timer

			// Setting time in label
			bool canAddLife = false;

			// The label is set once here, then overwritten every frame by Update.
			this.minutesLabel.text = DordaTo.Instance.healthController.HealthTimeToString(out canAddLife);

			#endregion // Timer

			this.lifes_message.text = DordaTo.Instance.localization.Get(this.unlimitedDescriptionKey);

			// Only one header gets text. Romanic locales fill the TextMeshPro header and hide the
			// plain Text one, and other locales do the reverse.
			if (DordaTo.Instance.localization.IsRomanic)
			{
				this.unlimitedHeaderText.text = DordaTo.Instance.localization.Get(this.unlimitedHeaderKey);
				this.unlimitedHeaderTextNonRomanic.gameObject.SetActive(false);
			}
			else
			{
				this.unlimitedHeaderTextNonRomanic.text = DordaTo.Instance.localization.Get(this.unlimitedHeaderKey);
				this.unlimitedHeaderText.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// In the normal layout, notFullPanel and fullPanel are set as opposites from IsLifeAtMax,
		/// and the refill button and normal timer are always shown.
		/// </summary>
		private void LoadNormalPanel()
		{
			bool isLifeAtMax = DordaTo.Instance.healthController.IsLifeAtMax();

			this.refillButton.gameObject.SetActive(true);
			this.unlimitedOkButton.gameObject.SetActive(false);
			this.normalTimer.SetActive(true);
			this.unlimitedTimer.SetActive(false);

			this.notFullPanel.SetActive(!isLifeAtMax);
			this.fullPanel.SetActive(isLifeAtMax);

			// notFullPanel is active here exactly when lives are below the maximum. Otherwise only
			// the full panel's OK button is made interactable.
			if (this.notFullPanel.activeSelf)
			{
				// Lives are at max
				if (isLifeAtMax)
				{
					this.minutesLabel.gameObject.SetActive(false);
					this.refillButton.interactable = false;
				}
				else // Lives are NOT at max
				{
					this.minutesLabel.gameObject.SetActive(true);
					this.refillButton.interactable = true;

					// With one or more lives left, the first key is shown. At zero lives, the
					// second key is shown and OnShowNoLifesPopup is raised for any subscribers.
					if(DordaTo.Instance.healthController.GetLivesLeft() > 0)
					{
						this.lifes_message.text = DordaTo.Instance.localization.Get("morelivespopup_text_nolifes");
					}
					else
					{
						this.lifes_message.text = DordaTo.Instance.localization.Get("morelivespopup_text_lifesleft");

						if (OnShowNoLifesPopup != null)
						{
							OnShowNoLifesPopup();
						}
					}
				}
			}
			// Panel are at max
			else
			{
				this.fullOkButton.interactable = true;
			}
		}

		#endregion Private Methods

		#region MonoBehaviour

		private void Start()
		{
			// Subscribed in Start and removed in OnDestroy; each change in lives rebuilds the
			// whole layout through UpdateUI.
			HealthController.OnTimerReachedZero += this.HandleOnTimerReachedZero;
			HealthController.OnLivesValueChanged += this.HandleOnLivesValueChanged;
		}

		private void Update()
		{
			// Runs every frame, so the countdown stays current whichever layout is showing.
			this.minutesLabel.text = DordaTo.Instance.healthController.HealthTimeToString(out this.isUnlimitedTime);
		}

		private void OnDestroy()
		{
			HealthController.OnTimerReachedZero -= this.HandleOnTimerReachedZero;
			HealthController.OnLivesValueChanged -= this.HandleOnLivesValueChanged;
		}

		#endregion MonoBehaviour
	}
}
