/*
 * Exposes an inspector-editable power-up name and an amount that defaults to one.
 */
using UnityEngine;

public class DebugPowerUpPurchase : MonoBehaviour 
{
	public string powerUpName;
	public int amount = 1;
	
	public void PurhcasePowerUp()
	{
	}
}
