/*
 * A ScriptableObject that holds gem rewards and move and character offsets for the easy, medium
 * and hard tiers.
 */
using System;
using UnityEngine;
using Core.Json;


[Serializable]
public class ProgressionDataBase : ScriptableObject
{
	
	[SerializeField]
	public int easyTierGemsRewards = 10;
	[SerializeField]
	public int mediumTierGemsRewards = 20;
	[SerializeField]
	public int hardTierGemsRewards = 30;

	[SerializeField]
	public int mediumTierMovesOffset = -2;
	[SerializeField]
	public int hardTierMovesOffset = -4;
	[SerializeField]
	public int mediumTierCharactersOffset = 3;
	[SerializeField]
	public int hardTierCharactersOffset = 3;

	/// <summary>
	/// Each time the asset is enabled, every field is reset to its initializer value, so values
	/// saved on the asset are overwritten when it loads.
	/// </summary>
	private void OnEnable()
	{
		easyTierGemsRewards = 10;
		mediumTierGemsRewards = 20;
		hardTierGemsRewards = 30;
		mediumTierMovesOffset = -2;
		hardTierMovesOffset = -4;
		mediumTierCharactersOffset = 3;
		hardTierCharactersOffset = 3;
	}
}
