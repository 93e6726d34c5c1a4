using System;

using UnityEngine;
using UnityEngine.UI;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;

namespace ObnoNex.PowerUps.Abstract
{
	public class CommonPowerUp : AbstractPowerUp
	{
		// Events
		public static event Action<CommonPowerUp> OnCommonPowerUpToggled;

		// Events
		public static event Action<string, int> OnUsesCounterUpdated;

		public Text plusText;

		public static int activeCommonPowerUps = 0;

		protected int usesCounter;
		protected bool isInfiniteMode;

		#region Init & Destroy

		/// <summary>
		/// Handlers are added in InitComponent but removed on disable; re-enabling does not
		/// subscribe them again unless InitComponent runs again.
		/// </summary>
		void OnDisable()
		{
			AbstractPowerUp.OnSelectedPowerUp -= HandleOnSelectedPowerUp;
			PowerUpsUiButton.OnHidePowerUps -= HandleOnHidePowerUps;
		}

		// Deactivate selected power up in case another one is selected
		private void HandleOnSelectedPowerUp(AbstractPowerUp powerUp)
		{
			// Keeps a single selection: when another power up is selected, this one turns itself
			// off.
			if (powerUp != this && isSelected)
			{
				TogglePowerUp();
			}
		}

		// Deactivate power up if it is active
		private void HandleOnHidePowerUps()
		{
			if (isSelected )
			{
				TogglePowerUp();
			}
		}

		#endregion

		#region Init

		public override void InitComponent()
		{
			base.InitComponent();

			isInfiniteMode = false;

			// Incremented on every InitComponent and never decremented here, so calling it twice
			// counts one button twice.
			activeCommonPowerUps++;

			AbstractPowerUp.OnSelectedPowerUp += HandleOnSelectedPowerUp;
			PowerUpsUiButton.OnHidePowerUps += HandleOnHidePowerUps;
		}

        #endregion

        public override void UpdateUses()
		{
            // With no DordaTo or an unregistered key, the counter and text keep their previous
            // values.
            if (!Singleton<DordaTo>.IsInstanceValid || !Singleton<DordaTo>.Instance.itemController.ExistsPowerUp(powerUpKey))
            {
                return;
            }

            usesCounter = Singleton<DordaTo>.Instance.itemController.GetPowerUpUsesLeft(powerUpKey);

			// Update uses counter text
			if (usesCounter > 0)
			{
				usesText.gameObject.SetActive(true);
				plusText.gameObject.SetActive(false);

				// In infinite mode the count text is left as set by the infinite-mode methods.
				if (!isInfiniteMode)
				{
					usesText.text = usesCounter.ToString();
				}

			}
			else
			{
				usesText.gameObject.SetActive(false);
				plusText.gameObject.SetActive(true);
			}

			// Update if the button can be used
			if (usesCounter == 0)
			{
				buttonGraphicSwaper.SetDisableSprite();
			}
			else
			{
				buttonGraphicSwaper.SetNormalSprite();
			}

			if (OnUsesCounterUpdated != null)
			{
				OnUsesCounterUpdated(powerUpKey, usesCounter);
			}
		}

		protected override bool HasUsesLeft()
		{
			return usesCounter > 0;
		}
		
		// Logic to toggle a common power up
		public override void TogglePowerUp()
		{
			// If the power up can not be used jumps to shop
			if (Singleton<DordaTo>.IsInstanceValid && !Singleton<DordaTo>.Instance.itemController.CanUsePowerUp(powerUpKey))
			{
				CantSelectPowerUp();
				return;
			}

			if (OnCommonPowerUpToggled != null)
			{
				OnCommonPowerUpToggled(this);
			}

			// Toggle the power up
			base.TogglePowerUp();
		}

        // Do things after the power up is complete
        protected override void LaunchedPowerUp()
		{
			// uses counter
			if (!isInfiniteMode && Singleton<DordaTo>.IsInstanceValid)
			{
                Singleton<DordaTo>.Instance.itemController.ReduceUsesOfPowerUp(powerUpKey);
                Singleton<DordaTo>.Instance.SaveGame();
			}

			base.LaunchedPowerUp();
		}

		public void ActivateInfiniteMode()
		{
			isInfiniteMode = true;
			usesText.text = string.Empty;

			Singleton<DordaTo>.Instance.itemController.ActivatePowerUpInfiniteMode(powerUpKey);
			Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();
		}

		public void DeactivateInfiniteMode()
		{
			isInfiniteMode = false;
			usesText.text = string.Empty;

			Singleton<DordaTo>.Instance.itemController.DeactivatePowerUpInfiniteMode(powerUpKey);
			Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();
		}

		public void SetQuantity(int quantity)
		{
			Singleton<DordaTo>.Instance.itemController.SetPowerUp(powerUpKey, quantity);
			Singleton<SWGame>.Instance.UI.CheckPowerUpStatus();

			Singleton<DordaTo>.Instance.SaveGame();
		}
	}
}
