/*
 * Holds one spawner's serialized settings and copies them onto a TileSpawnerBehavior. ToGameObject
 * clears the spawner's two rule lists and refills them with converted rules. Each converted rule
 * records the list it was added to. The EnableTileSpawnRule setter rebuilds TileSpawnRules
 * whenever the flag actually changes.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public sealed class SpawnerInfo
	{
		#region Public Fields
		public const string DEFAULT_ID_TOKEN = "";

        public string			Id = null;
		public bool				CanSpawnMissionTiles = true;
		public List<SpawnerRuleInfo> FirstTimeSpawnRules = null;
		public List<SpawnerRuleInfo> TileSpawnRules = null;
		#endregion

		#region Member Variables
		/// <summary>
		/// Not a public field, so it is backed only by the property below; the property is the only
		/// code that writes it.
		/// </summary>
		private bool m_enableTileSpawnRule = false;
		#endregion

		#region Member Properties
		public bool EnableTileSpawnRule
		{
			get
			{
				return m_enableTileSpawnRule;
			}
			set
			{
				// Setting the same value again keeps the current TileSpawnRules; only a real
				// change discards them.
				if (m_enableTileSpawnRule ==  value)
				{
					return;
				}
				m_enableTileSpawnRule = value;

				// Any change replaces the existing list, so rules added before toggling are lost.
				// Enabling leaves the list empty.
				TileSpawnRules = new List<SpawnerRuleInfo>();

				if (!value)
				{
					// On disable, the list holds exactly one placeholder rule with
					// numberOfExecutions 0 and no entries set.
					SpawnerRuleInfo dummy = new SpawnerRuleInfo();

					dummy.numberOfExecutions = 0;

					TileSpawnRules.Add(dummy);
				}
			}
		}
		#endregion

		#region Public Methods
		public void ToGameObject(TileSpawnerBehavior _spawner, Dictionary<string, GameObject> _tilesPrefabs, int[] _runtimeColors)
		{
			_spawner.canSpawnMissionTiles = CanSpawnMissionTiles;

			// Clearing first means repeated calls replace the spawner's rules rather than
			// appending to them.
			_spawner.firstTimeSpawnRules.Clear();
			foreach (SpawnerRuleInfo rule in FirstTimeSpawnRules)
			{
				TileSpawnRule newRule = rule.ToGameObject(_tilesPrefabs, _runtimeColors);
				// ownerList points each runtime rule at the same list instance it is added to.
				newRule.ownerList = _spawner.firstTimeSpawnRules;
				_spawner.firstTimeSpawnRules.Add(newRule);
			}

			_spawner.tileSpawnRules.Clear();
			foreach (SpawnerRuleInfo rule in TileSpawnRules)
			{
				TileSpawnRule newRule = rule.ToGameObject(_tilesPrefabs, _runtimeColors);
				newRule.ownerList = _spawner.tileSpawnRules;
				_spawner.tileSpawnRules.Add(newRule);
			}
		}
		#endregion
	}
}
