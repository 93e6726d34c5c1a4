/*
 * Makes tile types spread onto neighbouring board pieces after a set number of moves without one
 * of their tiles being destroyed. On each move, groups that reach their threshold are pooled.
 * Tiles destroyed during the move remove matching groups from the pool. The pool spawns on the
 * next stable board, or at the start of the following move if no stable board came first. Growth
 * continues from the group's last spawned tile when it can, and otherwise starts from a random
 * tile of that type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;

public class ReplicatorController : MonoBehaviour
{
	public List<ReplicationGroup> replicationGroups;
	public bool canGrowOnBlankPieces;

	/// <summary>
	/// Groups due to spawn: filled by EvaluateReplications, pruned by HitValidGroups and emptied by
	/// CheckGroupsForReplication.
	/// </summary>
	protected List<ReplicationGroup> pooledGroupsToReplicate;
	/// <summary>
	/// Set when a group is pooled and cleared only after the pool is resolved, so it can stay true
	/// after hits have emptied the pool.
	/// </summary>
	protected bool isWaitingToResolve;
	/// <summary>
	/// Set when OnNewMove has already resolved the pool and reset the hits, so the next stable
	/// board skips its own reset once.
	/// </summary>
	protected bool hadResetOnMove;

	public static AbstractBoardPiece lastCandidatePiece;

	// Use this for initialization
	protected virtual void Awake ()
	{
        pooledGroupsToReplicate = new List<ReplicationGroup>();

        isWaitingToResolve = false;
        hadResetOnMove = false;

        // The events are static, so every subscription here is removed in OnDestroy to stop calls
        // into a destroyed controller.
        Match3Logic.OnStableBoard += HandleOnStableBoard;

		Match3TurnDirector.OnNewMove += HandleOnNewMove;
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
	}

	protected virtual void OnDestroy ()
	{
        Match3Logic.OnStableBoard -= HandleOnStableBoard;

		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;

        StopAllCoroutines ();
	}

	private void HandleOnStableBoard ()
	{
		if (isWaitingToResolve) {
            CheckGroupsForReplication ();
		}

        // Clearing wasHit means a hit only zeroes a group's counter, and the next move counts
        // normally. When OnNewMove already did this, the flag is used up instead and the hits
        // recorded since then are kept.
        if (!hadResetOnMove) { 
			ResetLateHits ();
		} else {
			hadResetOnMove = false;	
		}
	}

	protected virtual void HandleOnNewMove (AbstractTile arg1, AbstractTile arg2)
	{
        Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.PosBasic, 0, () => {
            OnNewMove (arg1, arg2);
        });
	}

	protected virtual void OnNewMove(AbstractTile arg1, AbstractTile arg2) {
		// A pool left from the previous move, which no stable board resolved, spawns before this
		// move's evaluation adds new groups.
		if (isWaitingToResolve) {
			CheckGroupsForReplication ();
			hadResetOnMove = true;
			ResetLateHits ();
		}

		// Groups reaching their threshold now are only pooled. They spawn at the next stable board
		// unless a matching tile is destroyed first.
		EvaluateReplications();
		Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(this, Match3TurnDirector.TurnStates.PosBasic);
    }

	private void HandleOnAnyTileDestroyed (AbstractTile tile)
	{
		HitValidGroups (tile);
	}

	protected virtual void CheckGroupsForReplication ()
	{
		foreach (ReplicationGroup group in pooledGroupsToReplicate) {
			if (CanReplicate(group)) {
				Replicate (group);
			}
		}

		// The pool is emptied even for groups that CanReplicate rejected, so those are pooled
		// again on a later move while their counter stays at or above the threshold.
		pooledGroupsToReplicate.Clear ();
		isWaitingToResolve = false;
    }

    protected virtual bool CanReplicate(ReplicationGroup _group) {
        return true;
    }

	protected void ResetLateHits ()
	{
		foreach (ReplicationGroup group in replicationGroups) {
			group.ResetWasHit ();
		}
	}

	protected void EvaluateReplications ()
	{
		// The counter advances before the check. With turnsBeforeReplicating 2 and no hits, a
		// group is pooled on the second move and on every move after it.
		foreach (ReplicationGroup group in replicationGroups) {
			group.TurnWithoutImpact ();
			if (group.EvaluateReplication ()) {
				pooledGroupsToReplicate.Add (group);
				isWaitingToResolve = true;
			}
		}
	}

	protected void HitValidGroups (AbstractTile tile)
	{
		foreach (ReplicationGroup group in replicationGroups) {
			// Matching is by tile type only, so destroying any tile of that type counts as a hit
			// for every group with that type.
			if (group.typeToReplicate == tile.tileType) {
				group.HitGroup ();
				if (pooledGroupsToReplicate.Contains (group)) {
					pooledGroupsToReplicate.Remove (group);
				}
			}
		}
	}

	// Core Methods

	protected virtual void Replicate (ReplicationGroup repGroup) {

        Dictionary<Match3BoardPiece, int> posiblePieces = new Dictionary<Match3BoardPiece, int>();

        // First try to extend the chain from the tile this group spawned last, if that tile still
        // sits on a board piece.
        AbstractTile tileToChain = repGroup.GetLastReplicatedTile();

        if (tileToChain != null && tileToChain.BoardPiece != null)
        {
            posiblePieces = GetPosiblePiecesToGrowOn((tileToChain.BoardPiece as Match3BoardPiece), repGroup.groupIndex);

            PrintDictionary("ReplicateController GetPosiblePiecesToGrowOn chained ", posiblePieces);

            if (posiblePieces.Count > 0)
            {
                // Priorities are scanned from 0 up to the highest value present, and the lowest
                // level that has candidates wins. Base candidates all have priority 0, so this
                // loop runs once.
                for (int j = 0; j <= GetLowerPriority(posiblePieces); j++)
                {
                    List<Match3BoardPiece> finalCandidates = GetPiecesWithPriority(posiblePieces, j);
                    PrintList("ReplicateController GetPiecesWithPriority chained ", finalCandidates);

                    if (finalCandidates.Count > 0)
                    {
                        lastCandidatePiece = tileToChain.BoardPiece;
                        // One candidate is picked at random, and the spawned tile becomes the
                        // start of the next chain.
                        repGroup.SetLastReplicatedTile(SpawnProcess(finalCandidates[UnityEngine.Random.Range(0, finalCandidates.Count)], repGroup, tileToChain));
						Debug.LogError("SPAWN A NEW TILE");
						return;
                    }

                }
            }
        }

        List<AbstractTile> tilesOfTypeInBoardList = GenericListPool<AbstractTile>.GetList();
        Singleton<Match3Manager>.Instance.boardData.GetAllTilesOfTypeInBoard(repGroup.typeToReplicate, ref tilesOfTypeInBoardList);
        posiblePieces.Clear();

        // Tiles of the type are drawn at random without repeats until one has a usable neighbour.
        // Each tile that fails is removed from the list.
        while (tilesOfTypeInBoardList.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, tilesOfTypeInBoardList.Count);

            if (tilesOfTypeInBoardList[index] != null && tilesOfTypeInBoardList[index].BoardPiece != null)
            {

                AbstractBoardPiece tempPiece = tilesOfTypeInBoardList[index].BoardPiece;

                posiblePieces = GetPosiblePiecesToGrowOn((tempPiece as Match3BoardPiece), repGroup.groupIndex);

                PrintDictionary("ReplicateController GetPosiblePiecesToGrowOn new chain ", posiblePieces);

                if (posiblePieces.Count > 0)
                {
                    for (int j = 0; j <= GetLowerPriority(posiblePieces); j++)
                    {
                        List<Match3BoardPiece> finalCandidates = GetPiecesWithPriority(posiblePieces, j);
                        PrintList("ReplicateController GetPiecesWithPriority new chain ", finalCandidates);

                        if (finalCandidates.Count > 0)
                        {
                            lastCandidatePiece = tempPiece;
                            repGroup.SetLastReplicatedTile(SpawnProcess(finalCandidates[UnityEngine.Random.Range(0, finalCandidates.Count)], repGroup, tilesOfTypeInBoardList[index]));
                            return;
                        }

                    }   
                }
            }
            tilesOfTypeInBoardList.RemoveAt(index);
        }

        // Reached only when no tile of the type can grow. Nothing spawns, and the group's last
        // replicated tile stays as it was.
        GenericListPool<AbstractTile>.RecycleList(tilesOfTypeInBoardList);

	    return;

    }

    protected void PrintDictionary(string tag, Dictionary<Match3BoardPiece, int> dict) {
    }

    protected void PrintList(string tag, List<Match3BoardPiece> dict)
    {
    }

    protected virtual AbstractTile SpawnProcess(Match3BoardPiece candidatePiece, ReplicationGroup repGroup, AbstractTile replicateFromTile) {

		// An occupied target has its old tile destroyed after a delay: 1.5 seconds for the type
		// named BlockerGrower, none otherwise. The new tile is spawned immediately in either case.
		if(candidatePiece.Tile != null) {
			float timeToWait = 0f;
			string type = Singleton<Match3Manager>.Instance.tileTypeAsset.GetNameByIndex(repGroup.typeToReplicate);

			if (type.Equals("BlockerGrower")) {
				timeToWait = 1.5f;
			}

			AbstractTile auxTile = candidatePiece.Tile;

			RenneZoUtils.Instance.DoAfterSeconds(timeToWait, () => {auxTile.DestroyGameObject ();});
		}

        AbstractTile tileSpawned = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(candidatePiece.BoardPosition, repGroup.typeToReplicate, replicateFromTile.tileColor, false);

        // Blocker copies get the group's layer count but take their regeneration settings from the
        // tile they grew from.
        if (Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(replicateFromTile.tileType) == "Blocker") {
			((BlockerTile)tileSpawned).NumLayers = repGroup.layersToReplicateWith;
			((BlockerTile)tileSpawned).canRegen = ((BlockerTile)replicateFromTile).canRegen;
			((BlockerTile)tileSpawned).turnsToRegen = ((BlockerTile)replicateFromTile).turnsToRegen;
			((BlockerTile)tileSpawned).maxRegenLayers = ((BlockerTile)replicateFromTile).maxRegenLayers;
		}

        return tileSpawned;
    }


    protected virtual Dictionary<Match3BoardPiece, int> GetPosiblePiecesToGrowOn(Match3BoardPiece piece, int groupIndex)
    {
		Dictionary<Match3BoardPiece, int> posiblePieces = new Dictionary<Match3BoardPiece, int>();
        Match3BoardPiece possibleCandidate = null;

        // Only even indices of the neighbour array are examined.
        for (int j = 0; j < piece.neighbors.Length; j += 2)
        {
            possibleCandidate = piece.neighbors[j];

            // Skipped: missing or empty pieces, tiles that are neither normal nor trigger, tiles
            // that cannot be targeted, blockers of another group, tile spawners, and blank
            // unblocked pieces unless canGrowOnBlankPieces is set.
            if (possibleCandidate == null || possibleCandidate.IsEmpty ||
            	(possibleCandidate.Tile != null && TileTypeAsset.IsNotNormalNorTrigger(possibleCandidate.Tile)) ||
				(possibleCandidate.Tile != null && possibleCandidate.Tile.cantBeTarget) ||
				(possibleCandidate.Tile != null && Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileFamily(possibleCandidate.Tile.tileType) == "Blocker" 
				&& ((BlockerTile)possibleCandidate.Tile).groupIndex != groupIndex) || 
				(possibleCandidate.Tile != null && possibleCandidate.Tile.cantBeTarget) ||
				(!canGrowOnBlankPieces && possibleCandidate.Tile == null && !possibleCandidate.IsBlocked)
				|| possibleCandidate.IsTileSpawner)
            {
                continue;
            }
            posiblePieces.Add(possibleCandidate, 0);
        }
        return posiblePieces;
    }

    protected int GetLowerPriority(Dictionary<Match3BoardPiece, int> candidates)
    {
        // Returns the highest value among the candidates, or -1 when there are none, in which case
        // Replicate's priority loop does not run.
        int higherValue = -1;
        foreach (int valueTest in candidates.Values)
        {
            if (valueTest > higherValue)
            {
                higherValue = valueTest;
            }
        }

        return higherValue;
    }

    protected List<Match3BoardPiece> GetPiecesWithPriority(Dictionary<Match3BoardPiece, int> pieces, int priority) {
        List<Match3BoardPiece> finalCandidates = new List<Match3BoardPiece>();
        foreach (KeyValuePair<Match3BoardPiece, int> kvp in pieces)
        {
            if (kvp.Value == priority)
            {
                finalCandidates.Add(kvp.Key);
            }
        }

        return finalCandidates;
    }

}
