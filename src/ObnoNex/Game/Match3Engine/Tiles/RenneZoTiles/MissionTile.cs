using System;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
{
	/// <summary>
	/// A mission tile spawned by the MissionSpawnerController: it is matched like a normal tile and
	/// reports when it is created and when it is about to be destroyed. rendererName names the
	/// renderer prefab (Resources) it is drawn with.
	/// </summary>
	public class MissionTile : NormalTile
	{
		public static event Action<MissionTile> OnCreated;
		public static event Action<MissionTile> OnWillDestroy;

		[Space(5)]
		[Header("Mission tile")]
		public string rendererName;

		public override void InitComponent()
		{
			if (!string.IsNullOrEmpty(rendererName) && GetComponentInChildren<TileSpriteRenderer>(true) == null)
			{
				GameObject rendererPrefab = Resources.Load(rendererName) as GameObject;
				if (rendererPrefab != null)
				{
					GameObject rendererGO = Instantiate(rendererPrefab);
					rendererGO.transform.SetParent(tileModelTransform, false);
				}
			}

			base.InitComponent();

			if (OnCreated != null)
			{
				OnCreated(this);
			}
		}

		protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
		{
			if (OnWillDestroy != null)
			{
				OnWillDestroy(this);
			}
			base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
		}
	}
}
