/*
 * Destroys the tile on a board piece when the BaseBehaviour.OnTileDestructionNeeded event names
 * this object's BaseBehaviour. It uses either the tile's full Destroy call or removes only its
 * GameObject.
 */
using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.Game;
using DG.Tweening;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]

public class DestroyTileAtBaseBehaviourHelper : AbstractBaseBehaviourHelper 
{
	public bool isNormalDestruction;

	protected override void Awake()
	{
		base.Awake();

		BaseBehaviour.OnTileDestructionNeeded += HandleOnTileDestructionNeeded;
	}

	void OnDestroy()
	{
		BaseBehaviour.OnTileDestructionNeeded -= HandleOnTileDestructionNeeded;
	}

	void HandleOnTileDestructionNeeded(BaseBehaviour _baseBehaviour, AbstractBoardPiece targetPiece)
	{
		// The event is static, so every helper hears every request, and only requests from this
		// object's own BaseBehaviour get through.
		if (baseBehaviour != _baseBehaviour)
			return;

		DestroyTileOnBoard(targetPiece);
	}

	void DestroyTileOnBoard(AbstractBoardPiece targetPiece)
	{
		if (targetPiece != null && targetPiece.Tile != null)
		{
			// destroy tile
			if (isNormalDestruction)
			{
				targetPiece.Tile.Destroy(true, true, true, true);
			}
			else
			{
				targetPiece.Tile.DestroyGameObject();
			}
		}
	}

}
