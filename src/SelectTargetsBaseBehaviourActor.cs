/*
 * Picks up to ammountOfTargets board pieces for the behaviour. Candidates are destructible,
 * targetable, non-moving tiles inside the zone filters, or anywhere when useAllBoard is set. Tiles
 * matching seekTargetsData form the main pool, those also in a possible match are promoted to a
 * priority pool, and plain tileType 0 tiles form an optional fallback. The chosen targets can be
 * locked, are broadcast through OnTargetsSelected, and then the action finishes.
 */
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using UnityEngine;

[RequireComponent(typeof(BaseBehaviour))]
public class SelectTargetsBaseBehaviourActor : AbstractBaseBehaviourActor
{

    [HideInInspector]
    public int ammountOfTargets;
    [HideInInspector]
    public List<SpecificSenderData> seekTargetsData;
    [HideInInspector]
    public bool useAllBoard;
    [HideInInspector]
    public List<FilterInZone> zoneFilters;
    [HideInInspector]
    public bool priorizeTilesInPossibleMatch;
    [HideInInspector]
    public bool targetNormalTilesWhenNoTarget;
    public bool lockTargets = true;

    /// <summary>
    /// Raised with the same list stored on baseBehaviour.targetPieces, before FinishAction.
    /// </summary>
    public static event System.Action<List<AbstractBoardPiece>> OnTargetsSelected;

    void OnDestroy()
    {
        StopAllCoroutines();
    }

    public override void DoAction()
    {
        base.DoAction();
        StartCoroutine(LogicChain());
    }

    public override void FinishAction()
    {
        base.FinishAction();
    }

    private IEnumerator LogicChain()
    {
        if (waitForStableBoardToStart)
        {
            while (!Singleton<Match3Manager>.Instance.logic.IsBoardStable)
            {
                yield return null;
            }
        }
        baseBehaviour.targetPieces = GetTargetBoardPieces();
        // Locking sets cantBeTarget, so later selections through this filter skip these tiles.
        if (lockTargets) {
            LockTargets();
        }
        if (OnTargetsSelected != null) {
            OnTargetsSelected(baseBehaviour.targetPieces);
        }
        FinishAction();
        yield return null;
    }

    private List<AbstractBoardPiece> GetTargetBoardPieces() {
        // Working lists come from a pool and are recycled at the end. targets is a fresh list
        // because it outlives this call.
        var posibleTargets = GenericListPool<AbstractBoardPiece>.GetList();
        var priorityTargets = GenericListPool<AbstractBoardPiece>.GetList();
        var plainTargets = GenericListPool<AbstractBoardPiece>.GetList();
        List<AbstractBoardPiece> targets = new List<AbstractBoardPiece>();
        int randomValue = 0;

        List<AbstractTile> tilesInBoard = Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard();
        foreach (AbstractTile tile in tilesInBoard) 
        {
            if(tile != null && tile.BoardPiece != null)
            {
                bool isInTargetingRange = useAllBoard || IsPieceInZones(tile.BoardPiece);
                if(isInTargetingRange)
                {
                    if (tile.isDestructible && !tile.cantBeTarget && !tile.IsMoving )
                    {
                        // A tile matching several entries is added once per entry, which raises
                        // its odds of being drawn. The RemoveAll below clears every copy once the
                        // tile is drawn.
                        foreach (SpecificSenderData data in seekTargetsData)
                        {
                            if (data.isByColor)
                            {
                                if (tile.tileColor == data.specificColor)
                                {
                                    if (data.ifByColorOnlyNormals)
                                    {
                                        if (tile.tileType == 0)
                                        {
                                            posibleTargets.Add(tile.BoardPiece);
                                        }
                                    }
                                    else {
                                        posibleTargets.Add(tile.BoardPiece);
                                    }
                                }
                            }
                            else
                            {
                                if (tile.tileType == data.tileType)
                                {
                                    posibleTargets.Add(tile.BoardPiece);
                                }
                            }
                        }
                        // Plain targets are gathered independently of seekTargetsData, with one
                        // entry per tile.
                        if (tile.tileType == 0)
                        {
                            plainTargets.Add(tile.BoardPiece);
                        }
                    }
                }
            }
        }

        if (priorizeTilesInPossibleMatch)
        {
            List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
            Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);
            foreach (PossibleMatch match in possibleMatches)
            {
                // Moves tiles from posibleTargets to priorityTargets, iterating backward so
                // RemoveAt doesn't skip entries. Once moved, a tile can't be promoted again by
                // another match.
                for(int i = posibleTargets.Count - 1; i >= 0; i--)
                {
                    if (posibleTargets[i].Tile != null)
                    {
                        if (match.matcheableTiles.Contains(posibleTargets[i].Tile))
                        {
                            priorityTargets.Add(posibleTargets[i]);
                            posibleTargets.RemoveAt(i);
                        }
                    }
                }
            }
            GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
        }

        // Draws one target per pass: priority pool first, then the main pool, then plain tiles
        // only when targetNormalTilesWhenNoTarget is set. When every usable pool is empty the loop
        // stops, so fewer than ammountOfTargets, or none, may be returned.
        for (int i = 0; i < ammountOfTargets; i++)
        {
            if (priorityTargets.Count > 0)
            {
                // Integer Random.Range excludes its upper bound, so 3 candidates give an index
                // from 0 to 2.
                randomValue = UnityEngine.Random.Range(0, priorityTargets.Count);
                targets.Add(priorityTargets[randomValue]);
                priorityTargets.RemoveAll(p => p == targets[targets.Count - 1]);
            }
            else if (posibleTargets.Count > 0)
            {
                randomValue = UnityEngine.Random.Range(0, posibleTargets.Count);
                targets.Add(posibleTargets[randomValue]);
                posibleTargets.RemoveAll(p => p == targets[targets.Count - 1]);
            }
            else if(targetNormalTilesWhenNoTarget && plainTargets.Count > 0)
            {
                randomValue = UnityEngine.Random.Range(0, plainTargets.Count);
                targets.Add(plainTargets[randomValue]);
                plainTargets.RemoveAt(randomValue);
            }
            else
            {
                break;
            }
        }

        GenericListPool<AbstractBoardPiece>.RecycleList(posibleTargets);
        GenericListPool<AbstractBoardPiece>.RecycleList(priorityTargets);
        GenericListPool<AbstractBoardPiece>.RecycleList(plainTargets);
        return targets;
    }

    private void LockTargets() {
        foreach (AbstractBoardPiece target in baseBehaviour.targetPieces) 
        {
            // Only tiles with a gravity component are locked. They stop falling and can no longer
            // be moved by the player, matched, shuffled or targeted.
            if (target.Tile != null && target.Tile.gravity != null ) {
                target.Tile.gravity.AffectsGravity = false;
                target.Tile.cantBeTarget = true;
                target.Tile.IsUserMoveable = false;
                target.Tile.CanBeMatched = false;
                target.Tile.canBeShuffled = false;
            }
        }
    }

    /// <summary>
    /// Returns true at the first zone containing the piece's board position. With no zone filters
    /// it returns false, so nothing qualifies unless useAllBoard is set.
    /// </summary>
    public bool IsPieceInZones(AbstractBoardPiece piece)
    {
        foreach (FilterInZone range in zoneFilters)
        {
            if (range.IsPieceInrange(piece.BoardPosition))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the remaining drop goal of the first win condition minus the drop tiles alive. For
    /// example, number 10, current 4 and 2 alive give 4. It returns 0 when that condition isn't a
    /// drop condition.
    /// </summary>
    private int GetTargetsAmmountLimitedByDropWinCondition() {
        SWDropWinCondition winCondition = Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] as SWDropWinCondition;
        if (winCondition != null) {
            Debug.LogError(winCondition.destroyTiles[0]);
            DestroyTilesPair pair = winCondition.destroyTiles[0];
            int value = (pair.number - pair.current) - DropTile.aliveDropTiles;
            return value;
        }
        return 0;
    }
}
