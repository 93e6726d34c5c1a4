/*
 * Serializes a tile-collection goal and, in play mode, looks up each goal's sprite through the
 * settings and atlas on Singleton<DordaTo>.Instance. Deserialize fills destroyTiles, GetData
 * builds quantities, colors and a summary line from them, and UpdateWinCondition adds a
 * WinCollectTiles child that holds cloned pairs. GetData for a single color goal and the play-mode
 * thumbnail lookup both need that singleton instance to be available.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;


namespace Core.Json.Levels.WinConditionsSerializer
{
	[Serializable]
	public class WinCollectSerializer : AbstractWinConditionSerializer
	{
		public List<DestroyTilesPair> destroyTiles;

		public WinCollectSerializer()
		{
			destroyTiles = new List<DestroyTilesPair>();
		}

        public override WinConditionData GetData()
        {
            WinConditionData data = new WinConditionData(this.destroyTiles.Count);

            data.title = "win_cond_title_collect";
            data.showQuantity = true;

            for (int i = 0; i < this.destroyTiles.Count; i++)
            {
                // A color goal records its color index. A type goal leaves hasColor false and
                // color 0.
                if (this.destroyTiles[i].isByColor)
                {
                    data.hasColor[i] = true;
                    data.color[i] = this.destroyTiles[i].tileColor;
                }

                data.quantity[i] = this.destroyTiles[i].number;
                data.thumbnails[i] = this.destroyTiles[i].specificTileThumbnail;
            }

            // Reads slot 0 only when there is at least one goal.
            if(data.hasColor.Length > 0 && data.hasColor[0])
            {
                // The text depends only on slot 0 and the slot count. Two goals with a color goal
                // first give the generic text, a single color goal names its color through
                // colorTypes.GetName, and a type goal first gives the plain text.
                if (data.hasColor.Length > 1)
                {
                    data.text = "Collect all circuits";
                }
                else
                {
                    data.text = "Collect all " + Singleton<DordaTo>.Instance.colorTypes.GetName(data.color[0]) + " circuits";
                }
            }
            else
            {
                data.text = "Collect All";
            }

            data.icon = "Collect";

            return data;
        }

		public override object Clone()
		{
			return MemberwiseClone();
		}

		public override AbstractWinConditionSerializer Deserialize(object winCollectSerializer, object thumbnailsPath) 
		{
			// The indexer throws if "destroyTiles" is absent. A value that is not an array leaves
			// the list untouched.
			Dictionary<string, object>[] serializedDestroyTiles = (winCollectSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[]; 
			
			if(serializedDestroyTiles != null)
			{
				destroyTiles = new List<DestroyTilesPair>();

                string thumbnailName = string.Empty;

                DestroyTilesPair destroyTile;

				for(int i = 0; i < serializedDestroyTiles.Length; i++)
				{
                    destroyTile = DestroyTilesPairDeserializer.Execute(serializedDestroyTiles[i], thumbnailsPath);
                    destroyTiles.Add(destroyTile);
                    // Outside play mode, the thumbnail from DestroyTilesPairDeserializer is kept.
                    // In play mode it is replaced by an atlas sprite, whose name the settings
                    // derive from the tile type or, for a color goal, from the tile color.
                    if (Application.isPlaying)
                    {
                        if (!destroyTile.isByColor)
                        {
                            thumbnailName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(destroyTile.tileType);
						}
						else
						{
                            thumbnailName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromColor(destroyTile.tileColor);
						}
                        destroyTile.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(thumbnailName);
                    }
				}
			}

			return this;
		}

		public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath) 
		{
			GameObject newGameObject = new GameObject("WinCollectTiles");
			newGameObject.transform.SetParent(multipleWinCondition.transform);
			WinCollectTiles winDestroyTiles = newGameObject.AddComponent<WinCollectTiles>();

			winDestroyTiles.destroyTiles = new DestroyTilesPair[this.destroyTiles.Count];
			for (int i = 0; i < this.destroyTiles.Count; i++)
			{
				winDestroyTiles.destroyTiles[i] = this.destroyTiles[i].Clone() as DestroyTilesPair;
			}
			
			multipleWinCondition.winConditionsList.Add(winDestroyTiles);
		}
	}
}
