/*
 * Counts the moves in which no tile of typeToReplicate was destroyed. EvaluateReplication reports
 * true once that count reaches turnsBeforeReplicating.
 */
using System;
using UnityEngine;
using ElmeNex.Core.Utils;

[Serializable]
public class ReplicationGroup
{

    [TileType]
    public int typeToReplicate;
	public int groupIndex;
    public int turnsBeforeReplicating = 1;
    public int layersToReplicateWith = 1;

    private int turnsWithOutImpacts;
    private AbstractTile lastSpawnedTile;
	private bool wasHit;

    public void HitGroup ()
	{
		wasHit = true;
        turnsWithOutImpacts = 0;
    } 

	public void TurnWithoutImpact ()
	{
		// The turn right after a hit only clears the flag. With threshold 1, a hit followed by two
		// moves gives true only after the second move.
		if (!wasHit) {
			turnsWithOutImpacts++;
		} else {
			wasHit = false;
		}
	}

	public bool EvaluateReplication ()
	{
		if (turnsWithOutImpacts >= turnsBeforeReplicating) {
			return true;
		}	
		return false;
	}

	public AbstractTile GetLastReplicatedTile ()
	{
		return lastSpawnedTile;
	}

	public void SetLastReplicatedTile (AbstractTile tile)
	{
		lastSpawnedTile = tile;
	}

	public void ResetWasHit ()
	{
		wasHit = false;
	}
}
