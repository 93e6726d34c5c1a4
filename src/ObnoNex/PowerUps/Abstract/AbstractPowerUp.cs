using System;

using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.PowerUps.Abstract
{
	[RequireComponent(typeof(ButtonGraphicSwaper))]
	public abstract class AbstractPowerUp : MonoBehaviour
	{
		/// <summary>
		/// Static events are shared by every power up, so each subscriber receives events from all
		/// instances and must check the argument.
		/// </summary>
		public static event Action<AbstractPowerUp> OnSelectedPowerUp;
		public static event Action<AbstractPowerUp> OnPowerUpManualPartEnded;
		public static event Action<AbstractPowerUp> OnLaunchedPowerUp;
		public static event Action<AbstractPowerUp> OnCancelPowerUp;

		[Header("References")]
		public string powerUpKey;
		public Image icon;										// Icon of the power up
		public AbstractPowerUpAction powerUpActionPrefab;		// Logic script of the power up, it is instantiated in InitComponent

		public static bool isPowerUpsInputEnabled = true;
		protected Text usesText;								// Uses counter of the power up TEXT
		protected bool hasDisabledInputAndHints;
		private bool isEnable = false;							// Determines if the power up can be used
		private bool isTempLocked;								// Determines if the power up can be used because the board is finishing (Lose condition reached or free fall)
		/// <summary>
		/// Shared across all power ups; null means none is active.
		/// </summary>
		protected static AbstractPowerUp usingPUP = null;		// Active power up

		public bool isSelected
		{
			get { return usingPUP == this; }
		}
		public Button button { get; set; }						// Attached button on this object
		public ButtonGraphicSwaper buttonGraphicSwaper { get; set; }
		public AbstractPowerUpAction powerUpActionInst { get; set; } // Instance of the logic script of the power up

        // Initialize stuffs           
        public virtual void InitComponent()
		{
			hasDisabledInputAndHints = false;
			isTempLocked = false;

			if (usesText == null)
			{
				usesText = GetComponentInChildren<Text>(true);
			}

			if (button == null)
			{
				button = GetComponent<Button>();
			}

			if (buttonGraphicSwaper == null)
			{
				buttonGraphicSwaper = GetComponent<ButtonGraphicSwaper>();
			}
			
			CheckPowerUpStatus();

			// Instantiate the power up logic to be used 
			powerUpActionInst = Instantiate(powerUpActionPrefab);

			// Register on logic event
			powerUpActionInst.OnActionComplete += HandleOnActionComplete;
			powerUpActionInst.OnManualPartEnded += HandleOnManualPartEnded;

			// Register to board events
			Match3Logic.OnLoseConditionReached += HandleOnLoseConditionReached;
			Match3Logic.OnLoseConditionReachedSolved += HandleOnLoseConditionReachedSolved;
			Match3Logic.OnFreeFall += HandleOnFreeFall;

			// Enabled last, so a press before initialization finishes is ignored by TogglePowerUp.
			isEnable = true;
			UpdateUses();
		}

		protected virtual void OnDestroy()
		{
			if (powerUpActionInst != null)
			{
				powerUpActionInst.OnActionComplete -= HandleOnActionComplete;
				powerUpActionInst.OnManualPartEnded -= HandleOnManualPartEnded;
			}

			Match3Logic.OnLoseConditionReached -= HandleOnLoseConditionReached;
			Match3Logic.OnLoseConditionReachedSolved -= HandleOnLoseConditionReachedSolved;
			Match3Logic.OnFreeFall -= HandleOnFreeFall;
		}

		public abstract void UpdateUses();

		protected abstract bool HasUsesLeft();

		// Activate power up
		protected virtual void ActivatePowerUp()
		{
			usingPUP = this;

			if (Singleton<Match3Manager>.IsInstanceValid)
			{
				Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
				Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this, true);
			}

			hasDisabledInputAndHints = true;

			if (buttonGraphicSwaper != null)
			{
				buttonGraphicSwaper.SetHighlightSprite();
			}

			// The action starts only after usingPUP, the input lock and the highlight are set, so
			// a handler that completes at once still finds this power up selected and can
			// deactivate it.
			powerUpActionInst.Activate();
		}

		// Deactivate power up
		protected virtual void DeactivatePowerUp()
		{
			// Cleared first so isSelected is false for anything reacting to the cancel event or to
			// the action's Deactivate.
			usingPUP = null;

			// Input and hints are restored only if this power up disabled them, so a deactivation
			// without an activation does not re-enable them.
			if (hasDisabledInputAndHints)
			{
				if (Singleton<Match3Manager>.IsInstanceValid)
				{
					Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
					Singleton<Match3Manager>.Instance.hintsController.ShowHint(this, true);
				}

				hasDisabledInputAndHints = false;
			}

			if (buttonGraphicSwaper != null)
			{
				CheckPowerUpStatus();
			}

			powerUpActionInst.Deactivate();

			TriggerOnCancelPowerUp();
		}

        public void CheckPowerUpStatus()
        {
            // A power up that is not registered with the item controller, or any power up when
            // there is no DordaTo, shows as locked; otherwise it shows normal or disabled by
            // remaining uses.
            if (Singleton<DordaTo>.IsInstanceValid && Singleton<DordaTo>.Instance.itemController.ExistsPowerUp(powerUpKey))
            {
                if (HasUsesLeft())
                {
                    buttonGraphicSwaper.SetNormalSprite();
                }
                else
                {
                    buttonGraphicSwaper.SetDisableSprite();
                }
            }
            else
            {
                buttonGraphicSwaper.SetLockedSprite();
            }
        }

        // Toggles power up on/off
        public virtual void TogglePowerUp()
		{
			if (isEnable)
			{
				// Only one power up can be active at a time; pressing another one while one is
				// active does nothing here.
				if (usingPUP == null)
				{
					// Activate the power up
					ActivatePowerUp();

					TriggerOnSelectedPowerUp();
				}
				else if (isSelected)
				{
					// Deactivate the power up
					DeactivatePowerUp();
				}
			}
		}
		
		// Do things after the power up is completely activated
		protected virtual void LaunchedPowerUp()
		{
			UpdateUses();

			if (Singleton<Match3Manager>.IsInstanceValid)
			{
				Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
			}

			TriggerOnLaunchedPowerUp();
		}

		protected void TriggerOnLaunchedPowerUp()
		{
			if (OnLaunchedPowerUp != null)
			{
				OnLaunchedPowerUp(this);
			}
		}

		// Handle logic complete event
		private void HandleOnActionComplete()
		{
			// First make logic deactivation then LaunchedPowerUp
			TogglePowerUp();

			// Callback if the power up action was completed normaly
			if (!powerUpActionInst.wasDestroyEffectCanceled)
			{
				LaunchedPowerUp();
			}
		}

		// Event when power up has ended manual interaction
		private void HandleOnManualPartEnded()
		{
			if (OnPowerUpManualPartEnded != null)
			{
				OnPowerUpManualPartEnded(this);
			}
		}

		// Handle event for UI Button
		public void PressPowerUpButton()
		{
			// Locked while the board is ending or falling, or when power up input is disabled
			// globally; a press is ignored rather than queued.
			if (isTempLocked || !isPowerUpsInputEnabled)
			{
				return;
			}

			TogglePowerUp();
		}

		#region Events

		private void HandleOnLoseConditionReached()
		{
			isTempLocked = true;
		}

		/// <summary>
		/// Only the lose lock is undone here; a lock set by free fall stays on until InitComponent
		/// runs again.
		/// </summary>
		private void HandleOnLoseConditionReachedSolved()
		{
			isTempLocked = false;
		}

		private void HandleOnFreeFall()
		{
			isTempLocked = true;
		}

		#endregion

		protected void CantSelectPowerUp()
		{
			Singleton<DordaTo>.Instance.paymentsManager.ShowVirtualStore(powerUpKey);
		}

		protected void TriggerOnSelectedPowerUp()
		{
			if (OnSelectedPowerUp != null)
			{
				OnSelectedPowerUp(this);
			}
		}

		protected void TriggerOnCancelPowerUp()
		{
			if (OnCancelPowerUp != null)
			{
				OnCancelPowerUp(this);
			}
		}
    }
}
