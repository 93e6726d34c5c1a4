using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Json.Levels
{
	/// <summary>
	/// Reads a DestroyTilesPair from the parsed level JSON: tileType, isByColor, tileColor, number,
	/// current and specificTileThumbnail ({name}); a missing key keeps the pair's default. The
	/// thumbnail is loaded by its name: under thumbnailsPath when that is a Resources path, or
	/// among the sprites when it is a Sprite[].
	/// </summary>
	public static class DestroyTilesPairDeserializer
	{
		public static DestroyTilesPair Execute(object serializedPair, object thumbnailsPath)
		{
			DestroyTilesPair pair = new DestroyTilesPair();
			Dictionary<string, object> serialized = serializedPair as Dictionary<string, object>;
			if (serialized == null)
			{
				return pair;
			}

			object value;
			if (serialized.TryGetValue("tileType", out value) && value != null)
			{
				pair.tileType = Convert.ToInt32(value);
			}
			if (serialized.TryGetValue("isByColor", out value) && value != null)
			{
				pair.isByColor = Convert.ToBoolean(value);
			}
			if (serialized.TryGetValue("tileColor", out value) && value != null)
			{
				pair.tileColor = Convert.ToInt32(value);
			}
			if (serialized.TryGetValue("number", out value) && value != null)
			{
				pair.number = Convert.ToInt32(value);
			}
			if (serialized.TryGetValue("current", out value) && value != null)
			{
				pair.current = Convert.ToInt32(value);
			}

			Dictionary<string, object> thumbnail = serialized.TryGetValue("specificTileThumbnail", out value) ? value as Dictionary<string, object> : null;
			string thumbnailName = thumbnail != null && thumbnail.TryGetValue("name", out value) ? value as string : null;
			if (!string.IsNullOrEmpty(thumbnailName))
			{
				if (thumbnailsPath is string)
				{
					pair.specificTileThumbnail = Resources.Load<Sprite>((thumbnailsPath as string) + thumbnailName);
				}
				else if (thumbnailsPath is Sprite[])
				{
					foreach (Sprite sprite in thumbnailsPath as Sprite[])
					{
						if (sprite != null && sprite.name == thumbnailName)
						{
							pair.specificTileThumbnail = sprite;
						}
					}
				}
			}
			return pair;
		}
	}
}
