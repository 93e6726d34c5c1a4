/*
 * A serializable record pairing a power-up key string with an integer unlock level.
 */
using System;

using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

using ObnoNex.DroidBay;
using ObnoNex.AppManager;

[System.Serializable]
public class PowerUpsUnlockInfo
{
	public string powerUpKey;
	public int unlockLevel;
}
