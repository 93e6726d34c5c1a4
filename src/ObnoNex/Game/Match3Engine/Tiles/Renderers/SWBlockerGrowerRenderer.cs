/*
 * Plays an arrival animation for a blocker tile that has grown out of a neighbouring piece, but
 * only once the match-3 game has started. Start launches a coroutine that blocks the owner board
 * piece and flies a grow effect from the source piece onto this tile. It then scales and moves the
 * hidden tile graphic in from the same source. A shared countdown of four callbacks decides when
 * the piece is unblocked.
 */
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine;
using ObnoNex.Utils;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers {

	public class SWBlockerGrowerRenderer : SWNormalRenderer
	{
		public GameObject tileGO;

		public GameObject growEffectGO;

		public float timeToMoveGrowEffect = 0.5f;

		public float timeToHideGrowEffect = 0.2f;

		public float timeToShowTileRenderer = 0.2f;

		public float delayToScaleTileAfterGrow = 0.4f;

		public float timeToScaleTileAfterGrow = 0.5f;

		private SWNeighbourRender neightRenderer;

		protected override void Start()
		{
			base.Start();
			TryDoGrowAnimn();
		}

		private void TryDoGrowAnimn()
		{
			if (Singleton<Match3Manager>.Instance.logic.isMatch3EngineGameStarted)
			{
				AbstractBoardPiece lastCandidatePiece = ReplicatorController.lastCandidatePiece;
				if (lastCandidatePiece != null)
				{
					StartCoroutine(DoGrowAnimation(lastCandidatePiece));
				}
			}
		}

		private IEnumerator DoGrowAnimation(AbstractBoardPiece fromBoardPiece)
		{
			if (ownerTile != null && growEffectGO != null && tileGO != null)
			{
				(ownerTile.BoardPiece as Match3BoardPiece).IsBlocked = true;
				tileGO.SetActive(false);
				growEffectGO.SetActive(true);
				// Counts the four tween and timer callbacks below; the piece stays blocked until
				// each one has fired, so adding or removing a callback means changing this number.
				int pending = 4;
				growEffectGO.transform.position = fromBoardPiece.transform.position;
				growEffectGO.transform.DOMove(base.transform.position, timeToMoveGrowEffect).OnComplete(delegate
				{
					Singleton<RenneZoUtils>.Instance.DoAfterSeconds(timeToHideGrowEffect, delegate
					{
						pending--;
						if (growEffectGO != null)
						{
							growEffectGO.SetActive(false);
						}
					});
					Singleton<RenneZoUtils>.Instance.DoAfterSeconds(timeToShowTileRenderer, delegate
					{
						pending--;
					});
				});
				// This timer starts with the coroutine, not when the grow effect arrives, so with
				// the defaults the tile starts scaling at 0.4 s while the effect is still moving
				// until 0.5 s.
				Singleton<RenneZoUtils>.Instance.DoAfterSeconds(delayToScaleTileAfterGrow, delegate
				{
					Vector3 localScale = tileGO.transform.localScale;
					tileGO.transform.localScale = Vector3.zero;
					tileGO.SetActive(true);
					tileGO.transform.DOScale(localScale, timeToScaleTileAfterGrow).OnComplete(delegate
					{
						pending--;
					});
					tileGO.transform.position = fromBoardPiece.transform.position;
					tileGO.transform.DOMove(base.transform.position, timeToScaleTileAfterGrow).OnComplete(delegate
					{
						pending--;
					});
				});
				while (pending > 0)
				{
					yield return null;
				}
				(ownerTile.BoardPiece as Match3BoardPiece).IsBlocked = false;
			}
		}
	}
}
