/*
 * Finds groups of adjacent connection tiles once the board settles and removes the large ones with
 * a staged animation. Tiles register through a static creation event that is hooked before the
 * level starts. Each stable-board event starts a coroutine that waits out reshuffles, drops
 * destroyed tiles and gathers each tile's connected group. It reports every group through
 * OnTilesConnected and locks the tiles of groups reaching minTilesToDestroy. Locked tiles play a
 * pre-exit effect, then their exit effects in board order; they are then unlocked and destroyed,
 * the board is marked stable again, and OnTilesCollected fires.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
	public class SWConnectionSpawner : SpecificTileSpawnerController
	{
		/// <summary>
		/// Groups smaller than this are reported but not destroyed; with 4, a group of three only
		/// raises OnTilesConnected.
		/// </summary>
		public int minTilesToDestroy = 4;
		public bool canConnectTiles = true;
		[Header("Connection Controller")]
		[Space(10)]
		public bool allowDiagonals = false;

		public float timeToCoinExitAnimation = .25f;
		public ConnectionAnimData animData;

		public event Action<List<SWConnectionTile>> OnTilesConnected;
		public event Action OnTilesCollected;

		private List<SWConnectionTile> connectionTiles = new List<SWConnectionTile>();

		private const string collectedAudioEvent = "Board_Effect_CoinReady";

		public SWConnectionSpawner() : base() { }

		public override void InitComponentPreLevel()
		{
			// Hooked before level play, so tiles created from then on are tracked in
			// connectionTiles.
			SWConnectionTile.OnCreated += SWConnectionTile_OnCreated;

			base.InitComponentPreLevel();
		}

		public override void InitComponent()
		{
			Match3Logic.OnStableBoard += Match3Logic_OnStableBoard;
			base.InitComponent();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			SWConnectionTile.OnCreated -= SWConnectionTile_OnCreated;
			Match3Logic.OnStableBoard -= Match3Logic_OnStableBoard;
		}

		private void SWConnectionTile_OnCreated(SWConnectionTile obj)
		{
			connectionTiles.Add(obj);
		}

		private void Match3Logic_OnStableBoard()
		{
			StartCoroutine(CheckTilesGroup());
		}

		private IEnumerator CheckTilesGroup()
		{
			while (Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardReshuffling
				|| !Singleton<Match3Manager>.Instance.logic.IsBoardStable)
			{
				yield return null;
			}
			// Coins destroyed by anything else (a trigger's blast) are no longer grouped.
			connectionTiles.RemoveAll(tile => tile == null);

			List<SWConnectionTile> tilesToGlow = new List<SWConnectionTile>();
			List<TileAndBoard> tilesToRemove = new List<TileAndBoard>();

			foreach (var tile in connectionTiles)
			{

				var nearTiles = tile.GetNearConnectionTiles(allowDiagonals);

				foreach (SWConnectionTile t in nearTiles)
				{
					if (!tilesToGlow.Contains(t))
					{
						tilesToGlow.Add(t);
					}
				}

				if (nearTiles != null) //si existen near tiles, DESTRUIR.
				{
					if (OnTilesConnected != null)
						OnTilesConnected(nearTiles);

					if (nearTiles.Count >= minTilesToDestroy)
					{
						foreach (var mTile in nearTiles)
						{
							// A tile can appear in the groups of several of its neighbours, so
							// duplicates are filtered out before locking.
							if (!ContainsTile(tilesToRemove, mTile))
							{
								var data = new TileAndBoard(mTile, mTile.BoardPiece as Match3BoardPiece);

								// Locking stops gravity, falling into the piece and player moves
								// for the tile while the effects play.
								LockTile(data, true);
								tilesToRemove.Add(data);
							}
						}
					}
				}
			}

			while (!canConnectTiles)
				yield return null;

			if (tilesToRemove.Count > 0)
			{
				DestroyTilesGroup(tilesToRemove);
			}
		}

		bool ContainsTile(List<TileAndBoard> tilesAndPieces, SWConnectionTile tile)
		{
			foreach (TileAndBoard pair in tilesAndPieces)
			{
				if (pair.tile.Equals(tile))
					return true;
			}

			return false;
		}

		void DestroyTilesGroup(List<TileAndBoard> tilesToRemove)
		{
			AudioEventsBroadcaster.SendAudioEvent(collectedAudioEvent, MasterSoundManager.EventOption.PLAY, null);

			foreach (TileAndBoard pair in tilesToRemove)
			{
				pair.tile.Renderer.DoEffectBeforeExitAnim();
			}

			// The one-second delay lets the pre-exit effect play before the exit sequence starts.
			Singleton<RenneZoUtils>.Instance.DoAfterSeconds(1f, () =>
			{
				StartCoroutine(DoExitAnim(tilesToRemove, () =>
				{
					// Marks the board stable and asks the logic to rerun its stable-board check
					// once the group is gone.
					Singleton<Match3Manager>.Instance.logic.IsBoardStable = true;
					Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();

					if (OnTilesCollected != null)
						OnTilesCollected();
				}));
			});
		}

		IEnumerator DoExitAnim(List<TileAndBoard> tilesToAnim, Action OnFinish)
		{
			while (Singleton<Match3Manager>.Instance.boardShuffleController.IsBoardReshuffling)
			{
				yield return null;
			}

			//ORDENA LOS TILES DE LOS QUE ESTAN MAS ABAJO Y A LA IZQUIERDA
			var orderedList = tilesToAnim.OrderByDescending((tilesAnim) => { return (tilesAnim.tile.LogicPos.y * 8f) - tilesAnim.tile.LogicPos.x; }).ToArray();

			foreach (var tileAndPiece in orderedList)
			{
				tileAndPiece.tile.Renderer.ResetConnections();

				tileAndPiece.tile.Renderer.DoEffectOnExitAnim();

				// Each tile's exit effect starts 0.4 seconds after the previous one, and
				// destruction waits until all of them have started.
				yield return new WaitForSeconds(.4f);
			}

			foreach (var tileAndPiece in orderedList)
			{
				tileAndPiece.tile.Renderer.ResetConnections();
				LockTile(tileAndPiece, false);

				tileAndPiece.tile.isDestructible = true;
				tileAndPiece.tile.Destroy(true, true, true, true);

				connectionTiles.Remove(tileAndPiece.tile);
			}

			if (OnFinish != null)
				OnFinish();
		}

		/// <summary>
		/// Pass true to freeze a tile in place and false to release it; the false call reverses
		/// every flag that the true call sets.
		/// </summary>
		protected void LockTile(TileAndBoard tileAndBoard, bool lockTile)
		{
			tileAndBoard.tile.SetPendingAction(lockTile);
			tileAndBoard.tile.isDestroying = lockTile;
			tileAndBoard.tile.IsUserMoveable = !lockTile;
			tileAndBoard.tile.gravity.AffectsGravity = !lockTile;
			tileAndBoard.piece.AllowTileFalling = !lockTile;

			Debug.Log(" ----- LOCK (" + lockTile + ") --> ");
		}

		protected class TileAndBoard
		{
			public SWConnectionTile tile;
			public Match3BoardPiece piece;

			public TileAndBoard(SWConnectionTile _tile, Match3BoardPiece _piece)
			{
				tile = _tile;
				piece = _piece;
			}
		}

		[Serializable]
		public class ConnectionAnimData
		{
			public float timeBetweenTiles = .75f;
			public float minFlyTime = .1f;
			public float maxFlyTime = .45f;
			public float curveRange = -3f;
			public DG.Tweening.Ease curveEaseType = DG.Tweening.Ease.Linear;
		}
	}
}
