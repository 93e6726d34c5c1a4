/*
 * Serializes a score goal with one target, scoreTier. GetData shows the target with an atlas
 * sprite named "Empty", and UpdateWinCondition adds an SWWinScore child.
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
	public class WinScoreSerializer : AbstractWinConditionSerializer
	{
		public int scoreTier;

		public WinScoreSerializer()
		{
			scoreTier = 0;
		}

		public override WinConditionData GetData()
		{
			WinConditionData data = new WinConditionData(1);

			data.title = "win_cond_title_score";
			data.text = "Get " + scoreTier + " points";
			data.icon = "Score";
			data.showQuantity = true;

			data.quantity[0] = this.scoreTier;
            // Takes the first atlas sprite named "Empty". If there is none, the thumbnail stays
            // null.
            for (int i = 0; i < Singleton<DordaTo>.Instance.atlasLoader.gameSprites.Length; i++)
            {
                if (Singleton<DordaTo>.Instance.atlasLoader.gameSprites[i].name == "Empty")
                {
                    data.thumbnails[0] = Singleton<DordaTo>.Instance.atlasLoader.gameSprites[i];
                    return data;
                }
            }
			return data;
		}

		public override AbstractWinConditionSerializer Deserialize(object winConditionSerializer, object thumbnailsPath)
		{
			// The "scoreTier" key must be present and must hold a boxed int, or this line throws.
			scoreTier = (int)((winConditionSerializer as Dictionary<string, object>)["scoreTier"]);

			return this;
		}
		
		public override void UpdateWinCondition(MultipleWinConditions multipleWinCondition, object thumbnailsPath)
		{
			GameObject newGameObject = new GameObject("SWWinScore");
			newGameObject.transform.SetParent(multipleWinCondition.transform);
			SWWinScore winScore = newGameObject.AddComponent<SWWinScore>();

			// The three star targets on the component and the three tiers on the parent all get
			// the same value. For example, scoreTier 500 makes one, two and three stars all
			// require 500.
			multipleWinCondition.tier1 = multipleWinCondition.tier2 = multipleWinCondition.tier3 = winScore.targetScore1Stars = winScore.targetScore2Stars = winScore.targetScore3Stars = scoreTier;

			multipleWinCondition.winConditionsList.Add(winScore);
		}

        public override object Clone()
        {
            return MemberwiseClone();
        }
	}
}
