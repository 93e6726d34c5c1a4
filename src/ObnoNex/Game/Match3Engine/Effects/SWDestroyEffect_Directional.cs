using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Line effect of a directional trigger: it clears the owner's row (Horizontal), column (Vertical)
/// or both (Cross). dir comes from the Direction given at launch, or from an angle (90 is the
/// column), or from the owner's own direction. From the owner's cell outwards, one cell on each
/// side every cellDelay seconds, each tile is destroyed (a trigger takes the effect's colour; a
/// directional tile on the same line only goes, without a second sweep) and each empty piece with
/// layers is hit. Then the owner goes and the effect ends.
/// </summary>
public class SWDestroyEffect_Directional : SWDestroyEffect
{
	[Header("Directional")]
	public float cellDelay = 0.05f;

	[NonSerialized]
	public Direction dir;

	BoardData boardData;
	BoardCoord origin;

	#region Unity Methods
	protected override void OnDestroy()
	{
		base.OnDestroy();
		StopAllCoroutines();
	}
	#endregion

	#region DestroyEffect
	public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		base.InitAndLaunchEffect(owner, parameters);

		DirectionalDestroyTile directional = owner as DirectionalDestroyTile;
		dir = directional != null ? directional.direction : Direction.Horizontal;
		if (parameters != null && parameters.Length > 0)
		{
			if (parameters[0] is Direction)
			{
				dir = (Direction)parameters[0];
			}
			else if (parameters[0] is float)
			{
				dir = Mathf.Approximately(Mathf.Repeat((float)parameters[0], 180f), 90f) ? Direction.Vertical : Direction.Horizontal;
			}
		}

		boardData = owner.board != null ? owner.board : Match3Manager.Instance.boardData;
		origin = owner.BoardPiece.BoardPosition;
		transform.position = owner.BoardPiece.transform.position;
		owner.gravity.AffectsGravity = false;

		StartCoroutine(Sweep());
	}
	#endregion

	#region Sweep
	IEnumerator Sweep()
	{
		RequestSFX(0);
		List<Vector2Int> steps = new List<Vector2Int>();
		if (dir != Direction.Vertical)
		{
			steps.Add(new Vector2Int(0, -1));
			steps.Add(new Vector2Int(0, 1));
		}
		if (dir != Direction.Horizontal)
		{
			steps.Add(new Vector2Int(-1, 0));
			steps.Add(new Vector2Int(1, 0));
		}

		int length = Mathf.Max(boardData.numRows, boardData.numColumns);
		for (int distance = 1; distance < length; distance++)
		{
			foreach (Vector2Int step in steps)
			{
				int row = origin.row + step.x * distance;
				int col = origin.col + step.y * distance;
				if (row >= 0 && row < boardData.numRows && col >= 0 && col < boardData.numColumns)
				{
					HitPiece(boardData[row, col] as Match3BoardPiece, step.x == 0 ? Direction.Horizontal : Direction.Vertical);
				}
			}
			if (cellDelay > 0f)
			{
				yield return new WaitForSeconds(cellDelay);
			}
		}

		RequestSFX(1);
		// The owner goes now (the first of the two sweeps of a cross takes it): a trigger that
		// launched the sweep finishes its destruction, a tile the sweep was put on is destroyed.
		if (ownerTile != null)
		{
			if (ownerTile.isDestroying && ownerTile is TriggerTile)
			{
				(ownerTile as TriggerTile).FinishDestruction();
			}
			else
			{
				ownerTile.Destroy(false, true, true, true);
			}
		}

		if (OnEffectFinished != null)
		{
			OnEffectFinished(this);
		}
		Destroy(gameObject);
	}

	void HitPiece(Match3BoardPiece piece, Direction line)
	{
		if (piece == null)
		{
			return;
		}
		AbstractTile tile = piece.Tile;
		if (tile == null)
		{
			if (piece.HasLayers())
			{
				if (OnBeforeHitTile != null)
				{
					OnBeforeHitTile(tile);
				}
				piece.HitPiece();
				if (OnAfterHitTile != null)
				{
					OnAfterHitTile(tile);
				}
			}
			return;
		}

		if (tile == ownerTile || alreadyHitByEffectTile.Contains(tile))
		{
			return;
		}
		// The other trigger of a combined swap belongs to this effect: it only goes.
		bool isPartner = ownerTile != null && tile == ownerTile.theOtherTileSwitched && tile.isDestroying && tile is TriggerTile;
		if (!isPartner && (!tile.isDestructible || tile.isDestroying))
		{
			return;
		}

		if (OnBeforeDestroyTile != null)
		{
			OnBeforeDestroyTile(tile);
		}
		DirectionalDestroyTile directional = tile as DirectionalDestroyTile;
		if (tile.isTrigger)
		{
			(tile as TriggerTile).destroyColor = destroyColor;
		}
		if (directional != null && directional.direction == line)
		{
			directional.dontLaunchEffect = true;
		}
		if (isPartner || (directional != null && directional.dontLaunchEffect))
		{
			(tile as TriggerTile).FinishDestruction();
		}
		else
		{
			tile.Destroy(true, true, true, true);
		}
		if (OnAfterDestroyTile != null)
		{
			OnAfterDestroyTile(tile);
		}
	}
	#endregion
}
