/*
 * Replaces board tiles with new tiles whose types are picked by weight. If the owner tile is
 * valid, the effect launches at once. Otherwise it subscribes to BradeVan taps and waits for a tap
 * on a valid tile. LaunchEffect spawns on the tapped tile first, then on randomly chosen eligible
 * tiles. It then raises OnEffectFinished, which destroys this object.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class RandomTriggerSpawnsDestroy : SWDestroyEffect {
	public List<ToSpawnTilesAndWeights> typesAndWeights;
	public int numberOfSpawns = 3;


    protected override void Awake()
    {
        base.Awake();
        OnEffectFinished = OnRandomTriggerSpawnsDestroyFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Removes the tap handler in case the object is destroyed while still waiting for a tap.
        if(Singleton<BradeVan>.IsInstanceValid)
        {
            Singleton<BradeVan>.Instance.Tap -= HandleTap;
        }
    }
    
	public override void InitAndLaunchEffect(
                    AbstractTile owner, params object[] parameters)
    {
        bool success = false;
        ownerTile = owner;
        if (IsValidTile(ownerTile))
        {
            success = true;
        }
        if (success)
        {
            LaunchEffect(ownerTile);
        }
        else
        {
            FailedTapOnTile();
            if (Singleton<BradeVan>.IsInstanceValid)
            {
                // After a failed launch, input is watched until a valid tile is tapped.
                Singleton<BradeVan>.Instance.Tap += HandleTap;
            }
        }
    }

    private void HandleTap(InputEventArgs obj)
    {
        BoardData board = Singleton<Match3Manager>.Instance.boardData;
        bool success = false;
        for (int row = 0; row < board.numRows; row++)
        {
            for (int col = 0; col < board.numColumns; col++)
            {
                // The tapped tile is found by comparing the gesture's selected GameObject with
                // each tile's GameObject across the whole board.
                if (board[row, col] != null && board[row,col].Tile != null && obj.gesture.Selection == board[row,col].Tile.gameObject)
                {
                    if (IsValidTile(board[row, col].Tile))
                    {
                        success = true;
                        LaunchEffect(board[row, col].Tile);
                    }
                }
            }
        }
        if(!success)
        {
            FailedTapOnTile();
        }
        else
        {
            if (Singleton<BradeVan>.IsInstanceValid)
            {
                // The handler stays subscribed after failed taps and is removed only after a
                // success.
                Singleton<BradeVan>.Instance.Tap -= HandleTap;
            }
        }
    }

    private void LaunchEffect(AbstractTile tappedTile)
    {
        BoardData board = Singleton<Match3Manager>.Instance.boardData;
        List<AbstractTile> usableTiles = new List<AbstractTile>();
        for (int col = 0; col < board.numColumns; col++)
        {
            for (int row = 0; row < board.numRows; row++)
            {
                if (!IsValidTile(board[row, col]))
                {
                    continue;
                }

                // The tapped tile is left out, since it always receives the first spawn.
                if (board[row, col].Tile.tileType == 0 && board[row, col].Tile != tappedTile)
                {
                    usableTiles.Add(board[row, col].Tile);
                }
            }
        }
        int idx = 0;
        for (int i = 0; i < numberOfSpawns; i++)
        {
            if (i == 0)
            {
                SpawnTileOnTile(tappedTile);
            }
            else
            {
                // If there are fewer eligible tiles than spawns, each extra spawn logs an error
                // and is skipped.
                if(usableTiles.Count != 0)
                {
                    idx = Random.Range(0, usableTiles.Count);
                    SpawnTileOnTile(usableTiles[idx]);
                    // Removing the chosen tile keeps it from being picked twice.
                    usableTiles.RemoveAt(idx);
                }
                else
                {
                    Debug.LogError("There is no valid tile to spawn the triggers on top");
                }
                
            }
        }
        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }

    private void SpawnTileOnTile(AbstractTile tile)
    {
        Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this);

        // The type is drawn before the null check, so a random value is used up even when the
        // method returns early.
        int spawnType = TypeSelector();
        if (tile == null || tile.BoardPiece == null)
        {
            return;
        }

        BoardCoord pos = tile.BoardPiece.BoardPosition;
        // The integer Random.Range excludes its maximum, so with 5 board colors the spawn color
        // falls between 1 and 5.
        int spawnColor = Random.Range(1, Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors + 1);
        Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(pos, spawnType, spawnColor);
        tile.DestroyGameObject();
    }

    private int TypeSelector()
    {
        float maxWeight = 0, randomGenerated = 0, weightsUpdated = 0;
        for(int i = 0; i < typesAndWeights.Count; i++)
        {
            maxWeight += typesAndWeights[i].weight;
        }

        // Weighted pick over the running total: with weights 20, 30 and 50 and a draw of 35, the
        // sums 20 and then 50 are compared, so the second entry wins.
        randomGenerated = Random.Range(0, maxWeight);
        for(int i = 0; i < typesAndWeights.Count; i++)
        {
            weightsUpdated += typesAndWeights[i].weight;
            if(randomGenerated <= weightsUpdated)
            {
                return typesAndWeights[i].tileType;
            }
        }
        Debug.LogError("TypeSelector has failed, sending default type");
        // If no entry was returned by the loop, the first entry's type is used.
        return typesAndWeights[0].tileType;
    }

    private bool IsValidTile(AbstractTile tile)
    {
        // Rejects tiles that are off the board, untargetable, destroying, indestructible, moving,
        // or part of the last found matches.
        if(tile != null && tile.BoardPiece != null && !tile.cantBeTarget && !tile.isDestroying && tile.isDestructible && !tile.IsMoving && !Singleton<Match3Manager>.Instance.logic.matchesFinder.lastFoundMatches.Contains(tile))
        {
            return true;
        }
        return false;
    }

    private bool IsValidTile(AbstractBoardPiece piece)
    {
        // Applies the same checks as the tile overload to the piece's tile.
        if (piece != null && piece.Tile != null && !piece.Tile.cantBeTarget && !piece.Tile.isDestroying && piece.Tile.isDestructible && !piece.Tile.IsMoving && !Singleton<Match3Manager>.Instance.logic.matchesFinder.lastFoundMatches.Contains(piece.Tile))
        {
            return true;
        }
        return false;
    }

    private void FailedTapOnTile()
    {
    }

    private void OnRandomTriggerSpawnsDestroyFinished(DestroyEffect sender)
    {
        Destroy(gameObject);
    }
}

[System.Serializable]
public class ToSpawnTilesAndWeights
{
    [TileTypeAttribute]
    public int tileType;
    /// <summary>
    /// Weights are relative to each other and do not need to add up to 100.
    /// </summary>
    [Range(0, 100)]
    public float weight;
}
