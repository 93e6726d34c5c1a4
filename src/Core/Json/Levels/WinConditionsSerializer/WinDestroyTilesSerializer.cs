/*
 * Serializes a tile-destruction goal as two parallel lists: the tile pairs and a flag per pair for
 * flying to the UI. Deserialize appends to both lists, GetData shows each pair with quantity 0 and
 * its color or type index, and UpdateWinCondition adds a WinDestroyTiles child that gets its own
 * copies of both lists. In play mode, thumbnails come from the atlas on
 * Singleton<DordaTo>.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;


namespace Core.Json.Levels.WinConditionsSerializer
{
	public class WinDestroyTilesSerializer : AbstractWinConditionSerializer
	{
        private static TileTypeAsset typeAsset;
        public List<DestroyTilesPair> destroyTiles;
        public List<bool> tilesWillFlyToUI;

		public WinDestroyTilesSerializer()
		{
			destroyTiles = new List<DestroyTilesPair>();
			tilesWillFlyToUI = new List<bool>();
		}
		
		public override WinConditionData GetData()
		{
			WinConditionData data = new WinConditionData(this.destroyTiles.Count);

            data.showQuantity = true;
			data.title = "win_cond_title_destroy";
			data.text = "Destroy";
			data.icon = "Destroy";

			for (int i = 0; i < this.destroyTiles.Count; i++)
			{
				// Quantity is always 0 here. The color array holds the tile color for a color goal
				// and the tile type otherwise; for example, a pair of type 4 gives hasColor false
				// and color 4.
				data.quantity[i] = 0;
				data.hasColor[i] = this.destroyTiles[i].isByColor;
				if (data.hasColor[i])
				{
					data.color[i] = this.destroyTiles[i].tileColor;
				}
				else
				{
					data.color[i] = this.destroyTiles[i].tileType;
				}
				data.thumbnails[i] = this.destroyTiles[i].specificTileThumbnail;
			}

			return data;
		}
				
		public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
		{
            string tileThumbnailName = string.Empty;
            // This needs a non-null dictionary whose "destroyTiles" value is exactly
            // Dictionary<string, object>[]; any other type skips parsing. The lists are added to
            // rather than reset, so a second call on the same instance adds more entries.
            if (winConditionSerializer != null && (winConditionSerializer as Dictionary<string, object>)["destroyTiles"].GetType() == typeof(Dictionary<string, object>[]))
            {
                DestroyTilesPair destroyTile;
                int flyToUiIndex = 0;
                foreach (Dictionary<string, object> serializedDestroy in ((winConditionSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[]))
                {
                    if (serializedDestroy != null)
                    {
                        destroyTile = DestroyTilesPairDeserializer.Execute(serializedDestroy, thumbnailsPath);
                        if (Application.isPlaying)
                        {
                            if (!destroyTile.isByColor)
                            {
                                tileThumbnailName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(destroyTile.tileType);
							}
							else
							{
                                tileThumbnailName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromColor(destroyTile.tileColor);
							}
							destroyTile.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(tileThumbnailName);
						}
                        destroyTiles.Add(destroyTile);
                        // The flag index counts only non-null entries: for [A, null, B], A takes
                        // flag 0 and B takes flag 1. The "tilesWillFlyToUI" array needs at least
                        // that many items, or the index throws.
                        tilesWillFlyToUI.Add(((bool[])(winConditionSerializer as Dictionary<string, object>)["tilesWillFlyToUI"])[flyToUiIndex]);
                        flyToUiIndex++;
                    }
                }
            }
			
			return this;
		}
		
		public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
		{
			GameObject newGameObject = new GameObject("WinDestroyTiles");
			newGameObject.transform.SetParent(multipleWinCondition.transform);
			WinDestroyTiles winDestroyTiles = newGameObject.AddComponent<WinDestroyTiles>();

            // The pairs go through ListExtensions.CloneList and the flags are copied one at a
            // time, so the component gets arrays of its own.
            winDestroyTiles.destroyTiles = (ListExtensions.CloneList<DestroyTilesPair>(destroyTiles) as List<DestroyTilesPair>).ToArray();
			winDestroyTiles.tilesWillFlyToUI = new bool[tilesWillFlyToUI.Count];
			for (int i = 0; i < tilesWillFlyToUI.Count; i++)
			{
				winDestroyTiles.tilesWillFlyToUI[i] = tilesWillFlyToUI[i];
			}
			
			multipleWinCondition.winConditionsList.Add(winDestroyTiles);
		}

		public override object Clone()
		{
			return MemberwiseClone();
		}
	}
}
