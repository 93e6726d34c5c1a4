/*
 * Serializes a versus goal: a piece count, two player keys and an optional sprite. Deserialize
 * reads these with defaults for missing keys, GetData shows the count and names the second player,
 * and UpdateWinCondition copies the values onto an SWBattleModeWinCondition child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels.WinConditionsSerializer;


public class SWBattleModeWinSerializer : AbstractWinConditionSerializer, ICloneable
{
	public int quantity;
	public string player01Key;
	public string player02Key;
	public Sprite thumbnail;

	/// <summary>
	/// These defaults last only until Deserialize runs, and Deserialize sets quantity to 0 when its
	/// key is missing.
	/// </summary>
	public SWBattleModeWinSerializer()
	{
		quantity = 50;
		thumbnail = null;
	}

	public override WinConditionData GetData()
	{
		WinConditionData data = new WinConditionData();

		data.title = "win_cond_title_versus";
		data.text = "Defeat " + player02Key;
		data.icon = "Versus";
		data.quantity[0] = this.quantity;
		data.thumbnails[0] = this.thumbnail;
		data.showQuantity = true;

		return data;
	}

	public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
	{
		Dictionary<string, object> serialized = winConditionSerializer as Dictionary<string, object>;

		// Each key is optional: an absent key falls back to 0 or to a fixed player key. A present
		// value must have the cast type, or the cast throws.
		quantity = serialized.ContainsKey("quantity") ? (int)serialized["quantity"] : 0;
		player01Key = serialized.ContainsKey("player01Key") ? (string)serialized["player01Key"] : "Rey";
		player02Key = serialized.ContainsKey("player02Key") ? (string)serialized["player02Key"] : "Teedo";

		// A missing "thumbnail" key or a null value skips the load.
		if (serialized.ContainsKey("thumbnail") && serialized["thumbnail"] != null)
		{
			string thumbnailName = (serialized["thumbnail"] as Dictionary<string, object>)["name"] as string;

			// A string is used as a prefix joined to the name and passed to Resources.Load. A
			// Sprite array is searched by name, and the last match wins. Any other type leaves
			// thumbnail as it was.
			if (thumbnailsPath is string)
			{
				thumbnail = Resources.Load<Sprite>((thumbnailsPath as string) + thumbnailName);
			}
			else if (thumbnailsPath is Sprite[])
			{
				foreach (var sprite in thumbnailsPath as Sprite[])
				{
					if (sprite.name == thumbnailName) thumbnail = sprite;
				}
			}
		}

		return this;
	}

	public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
	{
		GameObject newGameObject = new GameObject("SWBattleModeWinCondition");
		newGameObject.transform.SetParent(multipleWinCondition.transform);
		SWBattleModeWinCondition winCondition = newGameObject.AddComponent<SWBattleModeWinCondition>();
		winCondition.battlePiecesToOwn = quantity;
		winCondition.goalThumbnail = this.thumbnail;
		winCondition.player01Key = player01Key;
		winCondition.player02Key = player02Key;

		multipleWinCondition.winConditionsList.Add(winCondition);
	}

	public override object Clone()
	{
		return MemberwiseClone();
	}
}
