/*
 * Widens the base replicator's growth to layering: GetPosiblePiecesToGrowOn adds neighbouring
 * blockers of the same group that are below the group's layer cap, and SpawnProcess adds one layer
 * to such a blocker and returns it instead of spawning over it.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;

/// <summary>
/// A replicator whose blockers also grow in layers: a neighbour that already holds a blocker of the
/// group gains a layer (up to the group's layers) instead of being replaced.
/// </summary>
public class SWReplicatorLayeredController : ReplicatorController
{
	protected override Dictionary<Match3BoardPiece, int> GetPosiblePiecesToGrowOn(Match3BoardPiece piece, int groupIndex)
	{
		Dictionary<Match3BoardPiece, int> posiblePieces = base.GetPosiblePiecesToGrowOn(piece, groupIndex);

		// Only even indexes of neighbors are checked.
		for (int j = 0; j < piece.neighbors.Length; j += 2)
		{
			Match3BoardPiece neighbour = piece.neighbors[j];
			BlockerTile blocker = neighbour != null ? neighbour.Tile as BlockerTile : null;
			// Pieces the base already offers keep their entry, so no key is added twice.
			if (blocker != null && blocker.groupIndex == groupIndex && !blocker.isDestroying && !posiblePieces.ContainsKey(neighbour)
				&& blocker.NumLayers < GetGroupLayers(groupIndex))
			{
				posiblePieces.Add(neighbour, 0);
			}
		}
		return posiblePieces;
	}

	protected override AbstractTile SpawnProcess(Match3BoardPiece candidatePiece, ReplicationGroup repGroup, AbstractTile replicateFromTile)
	{
		BlockerTile blocker = candidatePiece.Tile as BlockerTile;
		if (blocker != null && blocker.tileType == repGroup.typeToReplicate)
		{
			blocker.NumLayers = blocker.NumLayers + 1;
			TileSpriteRenderer spriteRenderer = blocker.tileGraphicController.GetRendererComponent();
			// Other renderers keep their look; only the layer count changes.
			if (spriteRenderer is AbstractBlockerRenderer)
			{
				((AbstractBlockerRenderer)spriteRenderer).SilentChangeOfLayers(blocker.NumLayers);
			}
			return blocker;
		}
		return base.SpawnProcess(candidatePiece, repGroup, replicateFromTile);
	}

	int GetGroupLayers(int groupIndex)
	{
		foreach (ReplicationGroup group in replicationGroups)
		{
			if (group.groupIndex == groupIndex)
			{
				return group.layersToReplicateWith;
			}
		}
		// An unknown group counts as one layer, so its blockers with a layer already never grow.
		return 1;
	}
}
