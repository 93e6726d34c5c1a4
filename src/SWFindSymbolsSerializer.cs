/*
 * Serializes a goal of finding a number of symbols, shown with one sprite. Deserialize reads the
 * count and the sprite name, GetData shows both in one slot, and UpdateWinCondition copies them
 * onto a WinFindSymbols child.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.WinConditionsSerializer;
using ElmeNex.Core.Utils;


public class SWFindSymbolsSerializer : AbstractWinConditionSerializer
{
	public int quantity;
	public Sprite thumbnail;
	public string spriteName;

	public SWFindSymbolsSerializer()
	{
	}

	public override WinConditionData GetData()
	{
		WinConditionData data = new WinConditionData(1);

		data.title = "win_cond_hidden_tiles";
		data.showQuantity = true;
		
		data.quantity[0] = this.quantity;
		data.thumbnails[0] = this.thumbnail;
		
		return data;
	}

	public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
	{
		// A missing key gives a count of 0 or an empty name.
		quantity = (winConditionSerializer as Dictionary<string, object>).ContainsKey("quantity") ? (int)((winConditionSerializer as Dictionary<string, object>)["quantity"]) : 0;
		spriteName = (winConditionSerializer as Dictionary<string, object>).ContainsKey("spriteName") ? (string)((winConditionSerializer as Dictionary<string, object>)["spriteName"]) : string.Empty;

		// The sprite is resolved only in play mode. A string argument only selects the
		// Resources.Load branch, which loads by spriteName alone with no prefix. A Sprite array is
		// searched by name, and the last match wins.
		if (Application.isPlaying)
		{
			if (thumbnailsPath is string)
			{
				thumbnail = Resources.Load<Sprite>(spriteName);
			}
			else if (thumbnailsPath is Sprite[])
			{
				foreach (var sprite in thumbnailsPath as Sprite[])
				{
					if (sprite.name == spriteName) thumbnail = sprite;
				}
			}
		}

		return this;
	}

	public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
	{
		GameObject newGameObject = new GameObject("SWFindSymbolWinCondition");
		newGameObject.transform.SetParent(multipleWinCondition.transform);
		WinFindSymbols winFindSymbols = newGameObject.AddComponent<WinFindSymbols>();
		winFindSymbols.targetDroidsToFind = quantity;
		winFindSymbols.goalThumbnail = this.thumbnail;
		
		multipleWinCondition.winConditionsList.Add(winFindSymbols);
	}
}
