/*
 * Serializes an ordered tile-collection goal. Deserialize rebuilds destroyTiles from a JSON array,
 * GetData turns each entry into a quantity and thumbnail slot, and UpdateWinCondition creates a
 * child WinCollectTilesSequential component that holds cloned entries. Each entry keeps the
 * thumbnail that DestroyTilesPairDeserializer assigns.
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
	public class WinCollectSequentialSerializer : AbstractWinConditionSerializer
	{
		public List<DestroyTilesPair> destroyTiles;

		public WinCollectSequentialSerializer()
		{
			destroyTiles = new List<DestroyTilesPair>();
		}

        public override WinConditionData GetData()
        {
            // There is one display slot per entry, so an empty list gives zero-length arrays.
            WinConditionData data = new WinConditionData(this.destroyTiles.Count);

            data.text = "Match the droid circuits";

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

		public override AbstractWinConditionSerializer Deserialize(object winCollectSerializer, object thumbnailsPath) 
		{
			// The indexer throws if the "destroyTiles" key is absent. A value that is not an array
			// of dictionaries gives null here and leaves the current list as it is.
			Dictionary<string, object>[] serializedDestroyTiles = (winCollectSerializer as Dictionary<string, object>)["destroyTiles"] as Dictionary<string, object>[]; 
			
			if(serializedDestroyTiles != null)
			{
				destroyTiles = new List<DestroyTilesPair>();

                for (int i = 0; i < serializedDestroyTiles.Length; i++)
                {
                    destroyTiles.Add(DestroyTilesPairDeserializer.Execute(serializedDestroyTiles[i], thumbnailsPath));
                }
			}

			return this;
		}

		public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath) 
		{
			GameObject newGameObject = new GameObject("WinCollectTilesSequential");
			newGameObject.transform.SetParent(multipleWinCondition.transform);
			WinCollectTilesSequential winDestroyTiles = newGameObject.AddComponent<WinCollectTilesSequential>();

			winDestroyTiles.destroyTiles = new DestroyTilesPair[this.destroyTiles.Count];
			for (int i = 0; i < this.destroyTiles.Count; i++)
			{
				// Each pair is cloned so the new component does not share entry objects with this
				// serializer.
				winDestroyTiles.destroyTiles[i] = this.destroyTiles[i].Clone() as DestroyTilesPair;
			}
			
			multipleWinCondition.winConditionsList.Add(winDestroyTiles);
		}
	}
}
