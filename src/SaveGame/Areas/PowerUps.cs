/*
 * Keeps power-up counts as name and quantity entries in slot.items.powerUps. The constructor
 * appends the entries of a "powerUps" dictionary array to that list. Names are matched exactly
 * with a linear scan, and with repeated names the first entry wins. Increment, Set and Decrement
 * throw for an unknown name, so AddPowerUp must run first. Read methods hand out PowerUp copies,
 * so changing them does not alter the slot.
 */
namespace SaveGame.Areas
{
	using SaveGame;
	using SaveGame.Slots;
	using System;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.SceneManagement;
	using ObnoNex.ItemSystem;
	public class PowerUps
	{
		private ObbeNia slot;
		public PowerUps( ObbeNia slot , Dictionary<string , object> jsonDict )
		{
			this.slot = slot;
			if (jsonDict == null)
				return;
			Deserialize(jsonDict["powerUps"] as Dictionary<string , object>[]);
		}
		private void Error( string sender )
		{
			throw new ArgumentException(sender + ": PowerUps is not ready");
		}
		private void Deserialize( Dictionary<string , object>[] powerUps )
		{
			if (powerUps == null)
				return;
			foreach (Dictionary<string , object> powerUp in powerUps)
			{
				// The casts throw if "name" is not a string or "quantity" is not a boxed int;
				// repeated names are not checked here.
				PowerUpsSlot powerUpSlot = new PowerUpsSlot((string)powerUp[ "name" ] , (int)powerUp[ "quantity" ]);
				slot.items.powerUps.Add(powerUpSlot);
			}
		}
		private static void ErrorMessage( string key )
		{
			throw new System.ArgumentNullException("The power up doesn't exist! " + key);
		}
		public bool ExistsPowerUp( string name )
		{
			for (int i = 0; i < slot.items.powerUps.Count; i++)
			{
				if (slot.items.powerUps[ i ].name == name)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Returns true only when it added an entry, which starts at quantity 0.
		/// </summary>
		public bool AddPowerUp( string name )
		{
			if (!ExistsPowerUp(name))
			{
				slot.items.powerUps.Add(new PowerUpsSlot(name , 0));
				return true;
			}
			return false;
		}
		public void IncrementPowerUp( string key , int ammount )
		{
			if (!ExistsPowerUp(key))
				PowerUps.ErrorMessage(key);
			GetPowerUpSlot(key).quantity += ammount;
		}
		public void SetPowerUp( string key , int ammount )
		{
			if (!ExistsPowerUp(key))
				PowerUps.ErrorMessage(key);
			GetPowerUpSlot(key).quantity = ammount;
		}
		public void DecrementPowerUp( string key , int ammount )
		{
			if (!ExistsPowerUp(key))
				PowerUps.ErrorMessage(key);
			// Subtracts with no lower bound, so 2 minus 5 leaves -3.
			GetPowerUpSlot(key).quantity -= ammount;
		}
		public ObnoNex.ItemSystem.PowerUp GetPowerUp( string name )
		{
			ObnoNex.ItemSystem.PowerUp powerUp = new ObnoNex.ItemSystem.PowerUp();
			PowerUpsSlot powerUpSlot = GetPowerUpSlot(name);
			powerUp.name = powerUpSlot.name;
			powerUp.quantity = powerUpSlot.quantity;
			return powerUp;
		}
		/// <summary>
		/// Skips null entries and copies the rest into new PowerUp objects.
		/// </summary>
		public List<PowerUp> GetAllPowerUps()
		{
			List<PowerUp> powerUpsCopy = new List<PowerUp>();
			for (int i = 0; i < slot.items.powerUps.Count; i++)
			{
				PowerUpsSlot powerUpSlot = slot.items.powerUps[ i ];
				if (powerUpSlot == null)
					continue;
				PowerUp powerUpCopy = new PowerUp();
				powerUpCopy.name = powerUpSlot.name;
				powerUpCopy.quantity = powerUpSlot.quantity;
				powerUpsCopy.Add(powerUpCopy);
			}
			return powerUpsCopy;
		}
		private PowerUpsSlot GetPowerUpSlot( string name )
		{
			for (int i = 0; i < slot.items.powerUps.Count; i++)
			{
				if (slot.items.powerUps[ i ].name == name)
					return slot.items.powerUps[ i ];
			}
			return null;
		}
	}
}
