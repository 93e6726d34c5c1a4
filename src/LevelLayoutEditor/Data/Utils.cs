/*
 * Shared helpers for building a level layout. They load prefabs from Resources by name and
 * instantiate them under a parent. ApplyProperties copies PropertiesInfo values onto a component
 * by reflection, remapping 1-based colors through the runtime color table. Tile prefabs come from
 * CreatePrefabsFromNames, and the other Data classes look tile names up in that dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace LevelLayoutEditor.Data
{
	public static class Utils
	{
		#region Public Methods
		public static string GetInstanceName(int _row, int _col, string _name)
		{
			return string.Format("[{0},{1}] {2}", _row, _col, _name);
		}

		/// <summary>
		/// A null object, null properties or a missing T component logs a message and applies
		/// nothing. Otherwise each property is converted by its ValueType and set by name on the
		/// component.
		/// </summary>
		public static void ApplyProperties<T>(GameObject _go,
		                                      PropertiesInfo _properties, 
		                                      Dictionary<string, GameObject> _tilesPrefabs, 
		                                      int[] _runtimeColors)
		{
			if (_go == null)
			{
				Debug.LogWarning("[Utils] - ApplyProperties: Can´t apply properties to a NULL Object.");
				return;
			}

			if (_properties == null)
			{
				Debug.LogWarning("[Utils] _ ApplyProperties: There are no properties to apply!");
				return;
			}

			T comp = _go.GetComponent<T>(); 
			
			if (comp == null)
			{
				Debug.LogError(string.Format("[Utils] - ApplyProperties: Unable to get the component of type {0} for object {1}", typeof(T).Name, _go.name));
				return;
			}

			// Uses the component's runtime type, so members declared on a subclass of T can also
			// be set.
			Type type = comp.GetType();

			foreach (PropertyInfo prop in _properties.Properties)
			{
				object newValue;

				switch (prop.ValueType)
				{
					case PropertyInfo.PropertyType.BOOL:
						newValue = prop.BoolValue;
						break;

					case PropertyInfo.PropertyType.STRING:
						newValue = prop.StringValue;
						break;

					case PropertyInfo.PropertyType.INTEGER:
						// Only the property named tileColor is remapped as a color; other integers
						// pass through unchanged.
						if (prop.Name == "tileColor")
						{
							newValue = (ComputeGenericColor(prop.IntValue, _runtimeColors));
						}
						else
						{
							newValue = prop.IntValue;
						}
						break;

					case PropertyInfo.PropertyType.FLOAT:
						newValue = prop.FloatValue;
						break;

					case PropertyInfo.PropertyType.GRAVITY:
						newValue = prop.GravityValue;
						break;

					case PropertyInfo.PropertyType.BATTLEOWNEDBY:
						newValue = prop.OwnedByValue;
						break;

					case PropertyInfo.PropertyType.TILE:
						PropertyInfo.TileData tileData = prop.TileValue;

                        //This is a special case
                        if ("spawnData" == prop.Name)
                        {
                            // These are method returns, not loop skips, so properties listed after
                            // this one are not applied.
                            if (string.IsNullOrEmpty(tileData.Name) || TileInfo.DEFAULT_ID_TOKEN == tileData.Name || TileInfo.EMPTY_ID_TOKEN == tileData.Name)
                            {
                                return;
                            }

                            if (!_tilesPrefabs.ContainsKey(tileData.Name))
                            {
                                Debug.LogError(string.Format("<color=red>[Utils] - ApplyProperties:</color>Can´t find {0} in the list of valid tiles for this level",
                                                             tileData.Name));
                                return;
                            }

                            // The component's two flags are set before the TileSpawnData value
                            // itself is assigned at the loop's end.
                            ApplyProperty(comp, type, "usesLevelEditorLogic", true);
                            ApplyProperty(comp, type, "hasInnerTileData", true);
    
                            newValue = new TileSpawnData()
                            {
                                toSpawnType = _tilesPrefabs[tileData.Name].GetComponent<AbstractTile>().tileType,
                                toSpawnColor = ComputeGenericColor(tileData.Color, _runtimeColors)
                            };
                        }
                        else //General case
                        {
                            newValue = tileData;
                        }

                        break;

					case PropertyInfo.PropertyType.MAGNETPRIORITY:
						// A false value adds nothing. In both cases continue skips ApplyProperty,
						// so no member named after this property is set.
						if (prop.BoolValue)
						{
							ManualTargetForMagnet magTarget = _go.AddComponent<ManualTargetForMagnet>();

							PropertyInfo layers = _properties.GetByName("NumLayers");

							// The tile layer is used only when a NumLayers property exists with a
							// value of 2 or more.
							if (layers != null && layers.IntValue > 1)
							{
								magTarget.UseTileLayer = true;
							}

						}
						continue;

					case PropertyInfo.PropertyType.NONE:
					default:
						newValue = prop.RawValue;
						break;

				}

				ApplyProperty(comp, type, prop.Name, newValue);
			}
		}

		/// <summary>
		/// Maps a 1-based color through _runtimeColors. For example, color 2 with {5,7,9} gives
		/// index 1 and returns 7. Color 0 or a value past the table logs an error and returns the
		/// shifted index, such as -1.
		/// </summary>
		private static int ComputeGenericColor(int _color, int[] _runtimeColors)
		{
			int returnValue = _color - 1;

			if (returnValue >= 0 && returnValue < _runtimeColors.Length)
			{
				returnValue = _runtimeColors[returnValue];
			}
			else
			{
				Debug.LogError("[Utils] - ComputeGenericColor: Color is out of range [" + returnValue + "/" + _runtimeColors.Length + "]");
			}

			return returnValue;
		}

		public static GameObject GetInstanceForPrefabByNameAsChildOf(string _name, string _newGoName, Transform _parent)
		{
			return GetInstanceForPrefabAsChildOf(GetPrefabByName(_name), _newGoName, _parent);
		}

		/// <summary>
		/// A null prefab or a failed instantiation returns null and sets no parent.
		/// </summary>
		public static GameObject GetInstanceForPrefabAsChildOf(GameObject _prefab, string _newGoName, Transform _parent)
		{
			GameObject returnValue = GetInstanceForPrefab(_prefab, _newGoName);

			if (returnValue != null)
			{
				returnValue.transform.SetParent(_parent);
			}

			return returnValue;
		}

		/// <summary>
		/// Returns null only for a null array. Empty names, duplicates and prefabs that fail to
		/// load are logged and skipped, so the map may hold fewer entries than names. The values
		/// are loaded prefab assets, not instances.
		/// </summary>
		public static Dictionary<string, GameObject> CreatePrefabsFromNames(string[] _prefabNames)
		{
			if (_prefabNames == null)
			{
				Debug.LogError("[Utils] - CreatePrefabsFromNames: The prefab name array is NULL!");
				return null;
			}

			Dictionary<string, GameObject> returnValue = new Dictionary<string, GameObject>();

			foreach(string s in _prefabNames)
			{
				if (string.IsNullOrEmpty(s))
				{
					Debug.LogError("[Utils] - CreatePrefabsFromNames: One of the prefab names is NULL!");
					continue;
				}

				if (returnValue.ContainsKey(s))
				{
					Debug.LogError(string.Format("[Utils] - CreatePrefabsFromNames: The name {0} is already on the dict!", s));
					continue;
				}

				GameObject tmpGo = GetPrefabByName(s);

				if (tmpGo == null)
				{
					Debug.LogError(string.Format("[Utils] - CreatePrefabsFromNames: Can´t load the prefab [{0}]", s));
					continue;
				}

				returnValue.Add(s, tmpGo);
			}

			return returnValue;
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Type.GetProperty and GetField with only a name find public instance or static members. A
		/// property wins over a field of the same name, and if neither exists, only a warning is
		/// logged.
		/// </summary>
		private static void ApplyProperty(object _owner, Type _type, string _name, object _value)
		{
			System.Reflection.PropertyInfo propInfo = _type.GetProperty(_name);

			if (propInfo != null)
			{
				propInfo.SetValue(_owner, _value, null);

				return;
			}

			System.Reflection.FieldInfo fieldInfo = _type.GetField(_name);

			if (fieldInfo != null)
			{
				fieldInfo.SetValue(_owner, _value);

				return;
			}

			Debug.LogWarning(string.Format("<color=red>[Utils] - ApplyProperty</color>: Unable to set the property {0} on object {1}", 
			                               _name, 
                                           (_owner as Component).transform.name));
		}
		
		private static GameObject GetInstanceForPrefab(GameObject _prefab, string _newGoName)
		{
			if (_prefab == null)
			{
				return null;
			}

			GameObject returnValue = GameObject.Instantiate(_prefab);

			if (returnValue == null)
			{
				Debug.LogError(string.Format("[Utils] - GetInstanceForPrefab: Unable to instan from prefab {0}", _prefab.name));
			}
			else
			{
				// An empty or null _newGoName keeps the prefab's own name.
				returnValue.name = string.IsNullOrEmpty(_newGoName) ? _prefab.name : _newGoName;
			}

			return returnValue;
		}

		public static GameObject GetPrefabByName(string _name) 
		{ 
			// The name is a path relative to a Resources folder, and failures are logged and
			// return null.
			var returnValue = Resources.Load(_name, typeof(GameObject)) as GameObject; 
			
			if (returnValue == null)
			{
				Debug.LogError(string.Format("[Utils] - GetPrefabByName: Unable to find prefab instance for {0}", _name));
			}

			return returnValue;
		} 
		#endregion
	}
}
