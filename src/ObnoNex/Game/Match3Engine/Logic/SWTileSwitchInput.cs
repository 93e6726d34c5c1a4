using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turns the player's drags on tiles into swaps. Input is enabled while no owner keeps it disabled
/// (DisableInput/EnableInput pair by owner; an EnableInput from an owner that holds none releases
/// the latest one, as a tutorial opens the board the level flow holds). A drag longer than
/// minDragDistance (in tiles) swaps the dragged tile with its neighbour in the drag's main
/// direction, once per drag. Every drag is reported through OnTileDragged (tile, drag vector in
/// world units).
/// </summary>
public partial class SWTileSwitchInput : MonoBehaviour
{
	public static event Action<AbstractTile, Vector2> OnTileDragged;

	[Header("Tile switch input")]
	[Tooltip("Drag length, in tiles, that makes a swap.")]
	public float minDragDistance = 0.4f;

	readonly List<object> disablingOwners = new List<object>();
	AbstractTile draggedTile;
	bool hasMovedDraggedTile;

	public bool IsEnabled
	{
		get { return disablingOwners.Count == 0; }
	}

	void Awake()
	{
		SubscribeGestures();
	}

	void OnDestroy()
	{
		UnsubscribeGestures();
	}

	public bool IsInputEnabled()
	{
		return IsEnabled;
	}

	public void EnableInput(object owner)
	{
		if (!disablingOwners.Remove(owner) && disablingOwners.Count > 0)
		{
			disablingOwners.RemoveAt(disablingOwners.Count - 1);
		}
	}

	public void DisableInput(object owner)
	{
		if (!disablingOwners.Contains(owner))
		{
			disablingOwners.Add(owner);
		}
	}

	/// <summary>
	/// A drag started on the tile (null when it started on no tile).
	/// </summary>
	public void BeginDrag(AbstractTile tile)
	{
		draggedTile = tile;
		hasMovedDraggedTile = false;
	}

	/// <summary>
	/// The drag goes on: dragVector is the whole move since it began, in world units.
	/// </summary>
	public void UpdateDrag(Vector2 dragVector)
	{
		if (draggedTile == null)
		{
			return;
		}

		if (OnTileDragged != null)
		{
			OnTileDragged(draggedTile, dragVector);
		}

		if (hasMovedDraggedTile || !IsEnabled)
		{
			return;
		}

		float threshold = minDragDistance * Mathf.Min(Match3BoardRenderer.horizTileDistance, Match3BoardRenderer.vertTileDistance);
		if (dragVector.magnitude < threshold)
		{
			return;
		}

		TileMoveDirection direction;
		if (Mathf.Abs(dragVector.x) >= Mathf.Abs(dragVector.y))
		{
			direction = dragVector.x > 0 ? TileMoveDirection.Right : TileMoveDirection.Left;
		}
		else
		{
			direction = dragVector.y > 0 ? TileMoveDirection.Top : TileMoveDirection.Bottom;
		}

		hasMovedDraggedTile = true;
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.boardAnimations != null)
		{
			Match3Manager.Instance.boardAnimations.TryToMoveTile(draggedTile, direction);
		}
	}

	public void EndDrag()
	{
		draggedTile = null;
		hasMovedDraggedTile = false;
	}

	partial void SubscribeGestures();
	partial void UnsubscribeGestures();
}
