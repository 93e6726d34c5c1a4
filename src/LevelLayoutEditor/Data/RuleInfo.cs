/*
 * Turns one serialized spawn-rule entry into a runtime RuleEntry. It looks up the named tile
 * prefab and remaps its color through the level's runtime color table. SpawnerRuleInfo calls it
 * once for each entry.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class RuleInfo
	{
		#region Public Fields
		public string tileToSpawn = null;
		#endregion

		#region Interface
		public RuleEntry ToGameObject(Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
		{
			RuleEntry returnValue = null;

			// Both a null or empty tileToSpawn and this literal value produce an empty
			// RuleEntry(0) and skip the prefab lookup.
			if (!string.IsNullOrEmpty(tileToSpawn) && ";-1;0" != tileToSpawn) //This is like atile with 0 spawn probability
			{
				PropertyInfo.TileData tileData = new PropertyInfo.TileData(tileToSpawn);

				if (!_tilesPrefabs.ContainsKey(tileData.Name))
				{
					Debug.LogError(string.Format("[RuleInfo] - ToGameObject: Can´t find the Tile [{0}]", tileData.Name));
                    // Returning null, not an empty entry, lets SpawnerRuleInfo.ToGameObject drop
                    // entries whose tile is unknown.
                    return null;
				}

				AbstractTile tile = _tilesPrefabs[tileData.Name].GetComponent<AbstractTile>();
				// The stored color is 1-based, and a value of 0 or below clamps to index 0; for
				// example, Color 3 gives index 2.
				int newColor = (tileData.Color - 1 < 0) ? 0 : tileData.Color - 1;

				if (newColor < _runtimeColors.Length)
				{
					// The table value is shifted down by one again; with _runtimeColors {4,2,5}
					// and Color 3, index 2 yields 5 - 1 = 4.
					newColor = _runtimeColors[newColor] - 1;
				}
				else
				{
					// When the index is past the table, only an error is logged, and the unmapped
					// index is used as the color.
					Debug.LogError("[RuleEntry] - ToGameObject: Color if out of range");
				}		

				returnValue = new RuleEntry(tile.GetTileType(), 
				                            ColorSelectionMethod.ColorBased, 
				                            (GenericColorType)newColor) { tileToSpawn = tile};
			}
			else
			{
				returnValue = new RuleEntry(0);
			}


			return returnValue;
		}
		#endregion
	}
}
