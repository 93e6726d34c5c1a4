/*
 * Serializes a drop goal made of tile pairs. Deserialize rebuilds the list and, in play mode,
 * replaces the thumbnails of type-based pairs with atlas sprites. GetData gives each pair a
 * quantity and thumbnail slot, and UpdateWinCondition adds an SWDropWinCondition child that holds
 * clones of the pairs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels;
using Core.Json.Levels.WinConditionsSerializer;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;


[System.Serializable]
public class SWDropWinSerializer : AbstractWinConditionSerializer
{
	public List<DestroyTilesPair> destroyTiles;

	public SWDropWinSerializer()
	{
		destroyTiles = new List<DestroyTilesPair>();
	}

	public override WinConditionData GetData()
	{
		// There is one slot per pair, so an empty list gives zero-length arrays.
		WinConditionData data = new WinConditionData(this.destroyTiles.Count);

		data.title = "win_cond_title_drop";
		data.text = "Help Rey and BB-8 collect scrap metal";
		data.icon = "Dropper";
		data.showQuantity = true;
		
		for (int i = 0; i < this.destroyTiles.Count; i++)
		{
			data.quantity[i] = this.destroyTiles[i].number;
			data.thumbnails[i] = this.destroyTiles[i].specificTileThumbnail;
		}

		return data;
	}
	
	public override object Clone()
	{
		return MemberwiseClone();
	}

	public override AbstractWinConditionSerializer Deserialize(object winDropSerializer, object thumbnailsPath)
	{
		// The "destroyTiles" key must be present. A value of another type gives null here and
		// leaves the current list in place.
		Dictionary<string, object>[] serializedDestroyTiles = (winDropSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[]; 
		
		if(serializedDestroyTiles != null)
		{
			destroyTiles = new List<DestroyTilesPair>();

            string tileThumbnailName = string.Empty;
            DestroyTilesPair destroyTile;

			for(int i = 0; i < serializedDestroyTiles.Length; i++)
			{
				destroyTile = DestroyTilesPairDeserializer.Execute(serializedDestroyTiles[i], thumbnailsPath);

				// Only type-based pairs get an atlas sprite, named by the settings from the tile
				// type. Color pairs keep the thumbnail that DestroyTilesPairDeserializer gave
				// them, and nothing is changed outside play mode.
				if (!destroyTile.isByColor && Application.isPlaying)
				{
					tileThumbnailName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(destroyTile.tileType);
					destroyTile.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(tileThumbnailName);
				}

				destroyTiles.Add(destroyTile);
			}
		}
		
		return this;
	}
	
	public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
	{
		GameObject newGameObject = new GameObject("SWDropWinCondition");
		newGameObject.transform.SetParent(multipleWinCondition.transform);
		SWDropWinCondition winCondition = newGameObject.AddComponent<SWDropWinCondition>();
		
		winCondition.destroyTiles = new DestroyTilesPair[this.destroyTiles.Count];
		for (int i = 0; i < this.destroyTiles.Count; i++)
		{
			// Cloning keeps the new component from sharing pair objects with this serializer.
			winCondition.destroyTiles[i] = this.destroyTiles[i].Clone() as DestroyTilesPair;
		}

		multipleWinCondition.winConditionsList.Add(winCondition);
	}
}
