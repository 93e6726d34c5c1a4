using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class AutoChargePowerUp : MonoBehaviour
{
	[Header("Droid Power Ups")]
	public string droidPowerUp;
	[TileType]
	public int collectType;
	public int chargeAmount;

	[Header(" Power Up")]
	public List<PowerUpCharge> PowerUps;

	// A power-up name and the amount charged to it; Unity does not serialize a Dictionary, so the
	// power-ups are set in the editor as a list of these.
	[System.Serializable]
	public struct PowerUpCharge
	{
		public string Key;
		public int Value;
	}

	protected void Awake()
	{
		StartCoroutine(UpdatePowerUp());
	}

	IEnumerator UpdatePowerUp()
	{
		// Power-ups are granted only once the manager exists and reports ready, because the memory
		// card is read through it.
		while(!Singleton<ObnoNex.AppManager.DordaTo>.IsInstanceValid || !ObnoNex.AppManager.DordaTo.isReady)
		{
			yield return null;
		}

		if(PowerUps != null && PowerUps.Count > 0)
		{
			// Each power-up is registered before it is incremented, so a power-up the save has
			// never seen can still be charged.
			foreach (PowerUpCharge entry in PowerUps)
			{
				// add power up steup
				Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.items.powerUps.AddPowerUp(entry.Key);
				
				// add power ups 
				Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.items.powerUps.IncrementPowerUp(entry.Key, entry.Value);
			}
		}
		
		// The game is saved even when no power-ups were granted.
		Singleton<ObnoNex.AppManager.DordaTo>.Instance.SaveGame();

		while(!Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.IsInstanceValid)
		{
			yield return null;
		}

		// The UI refresh waits for SWGame and its UI to be ready, since this can start before the
		// game scene finishes setting up.
		while(Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI == null || !Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI.isReady)
		{
			yield return null;
		}

		Singleton<ObnoNex.Game.Match3Engine.GameFlow.SWGame>.Instance.UI.CheckPowerUpStatus();
	
	}
}
