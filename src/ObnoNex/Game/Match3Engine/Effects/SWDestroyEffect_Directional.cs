using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Line effect of a directional trigger: it clears the owner's row (Horizontal), column (Vertical)
/// or both (Cross). dir comes from the Direction given at launch, or from an angle (90 is the
/// column), or from the owner's own direction. The line's tiles are taken at launch and held
/// still, so none falls out of the line or into a cell already swept (a trigger takes the
/// effect's colour; a directional tile on the same line only goes, without a second sweep). The
/// sweep then goes from the owner's cell outwards, one cell on each side every cellDelay seconds,
/// hitting each empty piece with layers. At its end the tiles that came into empty cells are taken
/// too, all taken tiles are destroyed together, the owner goes and the effect ends.
/// </summary>
public class SWDestroyEffect_Directional : SWDestroyEffect
{
	[Header("Directional")]
	public float cellDelay = 0.05f;

	[NonSerialized]
	public Direction dir;

	BoardData boardData;
	BoardCoord origin;
	List<Vector2Int> steps = new List<Vector2Int>();
	int length;
	List<AbstractTile> tilesToDestroy = new List<AbstractTile>();
	List<AbstractTile> toResetGravityTiles = new List<AbstractTile>();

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
		length = Mathf.Max(boardData.numRows, boardData.numColumns);

		TakeLine();
		for (int distance = 1; distance < length; distance++)
		{
			foreach (Vector2Int step in steps)
			{
				HitEmptyPiece(PieceAt(step, distance));
			}
			if (cellDelay > 0f)
			{
				yield return new WaitForSeconds(cellDelay);
			}
		}
		TakeLine();
		DestroyTakenTiles();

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

	Match3BoardPiece PieceAt(Vector2Int step, int distance)
	{
		int row = origin.row + step.x * distance;
		int col = origin.col + step.y * distance;
		if (row < 0 || row >= boardData.numRows || col < 0 || col >= boardData.numColumns)
		{
			return null;
		}
		return boardData[row, col] as Match3BoardPiece;
	}

	void TakeLine()
	{
		for (int distance = 1; distance < length; distance++)
		{
			foreach (Vector2Int step in steps)
			{
				TakeTile(PieceAt(step, distance), step.x == 0 ? Direction.Horizontal : Direction.Vertical);
			}
		}
	}

	void HitEmptyPiece(Match3BoardPiece piece)
	{
		if (piece == null || piece.Tile != null || !piece.HasLayers())
		{
			return;
		}
		if (OnBeforeHitTile != null)
		{
			OnBeforeHitTile(null);
		}
		piece.HitPiece();
		if (OnAfterHitTile != null)
		{
			OnAfterHitTile(null);
		}
	}

	/// <summary>
	/// The tile is claimed for this effect (no other effect takes it) and stops falling.
	/// </summary>
	void TakeTile(Match3BoardPiece piece, Direction line)
	{
		AbstractTile tile = piece != null ? piece.Tile : null;
		if (tile == null || tile == ownerTile || alreadyHitByEffectTile.Contains(tile))
		{
			return;
		}
		if (!IsPartner(tile) && (!tile.isDestructible || tile.isDestroying))
		{
			return;
		}

		alreadyHitByEffectTile.Add(tile);
		tilesToDestroy.Add(tile);
		if (tile.isTrigger)
		{
			(tile as TriggerTile).destroyColor = destroyColor;
		}
		DirectionalDestroyTile directional = tile as DirectionalDestroyTile;
		if (directional != null && directional.direction == line)
		{
			directional.dontLaunchEffect = true;
		}
		if (!tile.isDestroying && tile.gravity.AffectsGravity)
		{
			tile.gravity.AffectsGravity = false;
			toResetGravityTiles.Add(tile);
		}
	}

	/// <summary>
	/// The other trigger of a combined swap belongs to this effect: it only goes.
	/// </summary>
	bool IsPartner(AbstractTile tile)
	{
		return ownerTile != null && tile == ownerTile.theOtherTileSwitched && tile.isDestroying && tile is TriggerTile;
	}

	/// <summary>
	/// Gravity comes back first, so the board refills once the tiles are gone.
	/// </summary>
	void DestroyTakenTiles()
	{
		foreach (AbstractTile tile in toResetGravityTiles)
		{
			if (tile != null && tile.gravity != null)
			{
				tile.gravity.AffectsGravity = true;
			}
		}
		toResetGravityTiles.Clear();

		foreach (AbstractTile tile in tilesToDestroy)
		{
			alreadyHitByEffectTile.Remove(tile);
			bool isPartner = tile != null && IsPartner(tile);
			if (tile == null || (!isPartner && (!tile.isDestructible || tile.isDestroying)))
			{
				continue;
			}

			if (OnBeforeDestroyTile != null)
			{
				OnBeforeDestroyTile(tile);
			}
			DirectionalDestroyTile directional = tile as DirectionalDestroyTile;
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
		tilesToDestroy.Clear();
	}
	#endregion
}
