/*
 * Serialized description of one board tile. It instantiates the tile prefab named by Id under a
 * parent, and it applies the stored property values to the tile's AbstractTile component by
 * reflection through Utils.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class TileInfo
    {
		#region Public Fields
		public const string	DEFAULT_ID_TOKEN = "SWTile_Random";
		public const string	EMPTY_ID_TOKEN = "SWTile_Empty";

        public string		  Id = null;
		public PropertiesInfo Properties = null;
		public SpawnerRuleInfo InitialTileSpawnRule = null;
		#endregion

		#region Public Methods
		/// <summary>
		/// Id must be a key of _tilesPrefabs, because the dictionary indexer throws otherwise. The
		/// row and column only shape the instance name.
		/// </summary>
		public GameObject ToGameObject(int _row, int _col, GameObject _boardPieceGO, UnityEngine.Transform _parent, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
		{
			// For row 2, column 5 and Id "X", the instance is named "[2,5] X".
			GameObject go = Utils.GetInstanceForPrefabAsChildOf(_tilesPrefabs[Id], Utils.GetInstanceName(_row, _col, Id), _parent);

			Utils.ApplyProperties<AbstractTile>(go,
											    Properties,
											    _tilesPrefabs,
											    _runtimeColors);

			return go;
		}
		#endregion
	}
}
