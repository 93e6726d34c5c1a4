/*
 * Converts a serialized spawn rule into a TileSpawnRule. It builds a RuleEntry for each RuleInfo
 * and skips entries whose tile prefab could not be found.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class SpawnerRuleInfo
	{
		#region Public Fields
		public int numberOfExecutions = -1;

		public List<RuleInfo> ruleEntries = null;
		#endregion

		#region Interface
		public TileSpawnRule ToGameObject(Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
		{
			TileSpawnRule returnValue = new TileSpawnRule();
			// Removes whatever entries a new TileSpawnRule starts with, so that only converted
			// entries remain.
			returnValue.ruleEntries.Clear();

			foreach (RuleInfo rule in ruleEntries)
			{
				RuleEntry newRuleEntry = rule.ToGameObject(_tilesPrefabs, _runtimeColors);

				// RuleInfo.ToGameObject returns null for unknown tiles, and those are left out.
				if (newRuleEntry != null)
				{
					returnValue.ruleEntries.Add(newRuleEntry);
				}
			}

			returnValue.numberOfExecutions = numberOfExecutions;

			return returnValue;
		}
		#endregion
	}
}
