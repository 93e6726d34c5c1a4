/*
 * Wraps the hard and soft coin balances stored in the DordaTo singleton's memoryCard currency so
 * callers read and change them in one place. Each successful change writes to the memory card,
 * calls SaveGame, and then raises the matching static event, so listeners see the saved value.
 * Every mutator returns false and changes nothing for zero or negative amounts. Decrements also
 * refuse amounts above the current balance. OnCurrencyControllerDestroy lets owners learn when
 * this component is destroyed.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.CurrencySystem
{
	public class CurrencyController : MonoBehaviour
	{
		#region Events
		public static event Action OnHardCoinsValueChanged;
		public static event Action OnSoftCoinsValueChanged;
		/// <summary>
		/// Unlike the coin events, this one is per instance, so subscribers must hold this
		/// controller.
		/// </summary>
		public event Action OnCurrencyControllerDestroy;
		#endregion

		public void InitComponent() {
		}

		#region Unity Callbacks
		private void OnDestroy()
		{
			// The null check skips the call when nothing has subscribed, avoiding a
			// NullReferenceException during teardown.
			if(OnCurrencyControllerDestroy != null){
				OnCurrencyControllerDestroy();
			}
		}
		#endregion

		#region Public Properties
		public int HardCoins
		{
			get { return Singleton<DordaTo>.Instance.memoryCard.currency.GetHardCoins(); }
		}

		public bool SetHardCoins(int value){
			// Setting a balance of 0 is refused here because zero fails the same check as negative
			// values.
			if (value<=0) return false;
			Singleton<DordaTo>.Instance.memoryCard.currency.SetHardCoins(value);
			Singleton<DordaTo>.Instance.SaveGame();
			if (OnHardCoinsValueChanged!=null){
				OnHardCoinsValueChanged();
			}
			return true;
		}

		public bool IncrementHardCoins(int value)
		{
			if (value<=0) return false;
			Singleton<DordaTo>.Instance.memoryCard.currency.AddHardCoins(value);
			Singleton<DordaTo>.Instance.SaveGame();
			if (OnHardCoinsValueChanged!=null){
				OnHardCoinsValueChanged();
			}
			return true;
		}

		public bool DecrementHardCoins(int value)
		{
			// Example: with 10 hard coins, a request of 12 returns false and nothing is saved,
			// while a request of 10 passes and leaves a balance of 0.
			if (value>this.HardCoins || value<=0){
				return false;
			}
			Singleton<DordaTo>.Instance.memoryCard.currency.AddHardCoins(-value);
			Singleton<DordaTo>.Instance.SaveGame();
			if (OnHardCoinsValueChanged!=null){
				OnHardCoinsValueChanged();
			}
			return true;
		}

		public int SoftCoins
		{
			get { return Singleton<DordaTo>.Instance.memoryCard.currency.GetSoftCoins(); }
		}

		public bool IncrementSoftCoins(int value)
		{
			if (value<=0) return false;
			Singleton<DordaTo>.Instance.memoryCard.currency.AddSoftCoins(value);
			Singleton<DordaTo>.Instance.SaveGame();
			if (OnSoftCoinsValueChanged!=null){
				OnSoftCoinsValueChanged();
			}
			return true;
		}

		public bool SetSoftCoins(int value)
		{
			if (value<=0) return false;
			Singleton<DordaTo>.Instance.memoryCard.currency.SetSoftCoins(value);
			Singleton<DordaTo>.Instance.SaveGame();
			if (OnSoftCoinsValueChanged!=null){
				OnSoftCoinsValueChanged();
			}
			return true;
		}

		public bool DecrementSoftCoins(int value)
		{
			//if we decrement, add the sign for the operation
			if (value>this.SoftCoins || value<=0) return false;
			Singleton<DordaTo>.Instance.memoryCard.currency.AddSoftCoins(-value);
			Singleton<DordaTo>.Instance.SaveGame();
			if (OnSoftCoinsValueChanged!=null){
				OnSoftCoinsValueChanged();
			}
			return true;
		}
		#endregion
	}
}
