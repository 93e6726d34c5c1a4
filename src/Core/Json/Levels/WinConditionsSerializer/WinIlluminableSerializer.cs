/*
 * Serializes a goal of lighting up illuminable cells: a target count, a flag that all cells must
 * be filled, and an optional sprite. Deserialize reads these values, GetData shows the count and
 * the sprite in one slot, and UpdateWinCondition copies all three onto a WinIlluminablesOn child.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Core.Json.Levels;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;


namespace Core.Json.Levels.WinConditionsSerializer
{
	[Serializable]
	public class WinIlluminableSerializer : AbstractWinConditionSerializer
	{
		public int targetIlluminations;
        public bool hasToFillAll;

		public Sprite thumbnail;

		public WinIlluminableSerializer()
		{
			targetIlluminations = 0;
		}

		public override WinConditionData GetData()
		{
			// The parameterless constructor gives exactly one slot, which is all this goal uses.
			WinConditionData data = new WinConditionData();

            int id = Singleton<BlackBoard>.Instance.LevelNumber;

			data.quantity[0] = this.targetIlluminations;

			data.title = "win_cond_title_illuminable";
			data.text = "Clear all of the holo-layers";
			data.icon = "Illuminable";

            data.thumbnails[0] = this.thumbnail;

			return data;
		}

		public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
		{
            // Both keys are required. The indexer throws if a key is absent, and the casts throw
            // if the values are not a boxed bool and a boxed int.
            this.hasToFillAll = (bool)(winConditionSerializer as Dictionary<string, object>)["hasToFillAll"];
			this.targetIlluminations = (int)(winConditionSerializer as Dictionary<string, object>)["targetIlluminations"];

            // The "thumbnail" key must also be present, though its value may be null. A non-null
            // value must be a dictionary with a "name" entry.
            if ((winConditionSerializer as Dictionary<string, object>)["thumbnail"] != null)
            {
                if ((object)(winConditionSerializer as Dictionary<string, object>)["thumbnail"] != null)
                {
                    // A string is used as a Resources prefix, so "Thumbs/" with the name "x" loads
                    // "Thumbs/x". A Sprite array is searched by name, and the last match wins. Any
                    // other type leaves thumbnail unchanged.
                    if (thumbnailsPath is string)
                    {
                        this.thumbnail = Resources.Load<Sprite>((thumbnailsPath as string) + ((winConditionSerializer as Dictionary<string, object>)["thumbnail"] as Dictionary<string, object>)["name"]);
                    }
                    else if (thumbnailsPath is Sprite[])
                    {
                        foreach (var sprite in thumbnailsPath as Sprite[])
                        {
                            if (sprite.name == ((winConditionSerializer as Dictionary<string, object>)["thumbnail"] as Dictionary<string, object>)["name"] as string)
                                this.thumbnail = sprite;
                        }
                    }

                }
            }

			return this;
		}

		public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
		{
			GameObject newGameObject = new GameObject("WinIlluminablesOn");
			newGameObject.transform.SetParent(multipleWinCondition.transform);
			WinIlluminablesOn winIlluminablesOn = newGameObject.AddComponent<WinIlluminablesOn>();
			winIlluminablesOn.hasToFillAll = this.hasToFillAll;
			winIlluminablesOn.targetIlluminations = this.targetIlluminations;
			winIlluminablesOn.thumbnail = thumbnail;

			multipleWinCondition.winConditionsList.Add(winIlluminablesOn);
		}

        public override object Clone()
        {
            return MemberwiseClone();
        }
	}
}
