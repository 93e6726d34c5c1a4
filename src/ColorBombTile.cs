/*
 * A trigger tile that, when switched with a partner able to interact with triggers, takes the
 * partner's color and destroys itself with its effect. The first destroy call raises
 * OnColorBombTileDestroyed and runs TriggerTileAbility. That method settles on a color and either
 * hands off to the combined-trigger controller or spawns the effect. SpawnEffect clears
 * useDestroyEffect, so the next destroy call takes the plain path, which notifies neighbouring
 * listeners and runs the base destroy. The target queries mark each tile they pick as
 * cantBeTarget, which keeps other crystal-bomb searches from choosing it again.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Linq;

/// <summary>
/// This type of tile can only destroy tiles that are the same color as the one switched with.
/// </summary>
public class ColorBombTile : TriggerTile
{
    /// <summary>
    /// action triggered when its destroyed.
    /// </summary>
    public static System.Action<ColorBombTile> OnColorBombTileDestroyed;

    #region Unity Methods

    /// <summary>
    /// Stops all coroutines.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }

    #endregion

    #region AbstractTile required methods

    /// <summary>
    /// Initial setup: tileColor not assigned
    /// </summary>
    public override void InitComponent()
    {
        base.InitComponent();
        // Color 0 means "no color" in this class: TriggerTileAbility replaces a destroyColor of 0,
        // and ChooseDestroyColor ignores trigger tiles of color 0.
        tileColor = 0;
    }

    /// <summary>
    /// Called when a tile switch has begone.
    /// </summary>
    /// <param name="_neighborTile"></param>
    public override void RaiseEventTileSwitchAnimBegan(AbstractTile _neighborTile)
    {
        base.RaiseEventTileSwitchAnimBegan(_neighborTile);

        // With a partner that can interact, this tile is marked matched and stops taking part in
        // gravity, and the partner is excluded from regular matching.
        if (_neighborTile != null && _neighborTile.canInteractWithTriggerTiles)
        {
            destroyColor = theOtherTileSwitched.tileColor;
            IsMatched = true;
            gravity.AffectsGravity = false; 
            _neighborTile.CanBeMatched = false;
        }
        else
        {
            // Without such a partner, the switch may be undone when no match forms; the flag is
            // cleared again when the animation ends.
            canSwitchBackOnMatchFail = true;
        }
    }

    /// <summary>
    /// Event triggered when a tile switch has ended.
    /// </summary>
    /// <param name="_neighborTile"></param>
    public override void RaiseEventTileSwitchAnimEnded(AbstractTile _neighborTile)
    {
        base.RaiseEventTileSwitchAnimEnded(_neighborTile);
        if (_neighborTile != null && _neighborTile.canInteractWithTriggerTiles)
        {
            // Locks the partner against user moves and destroys this tile with its effect, which
            // sends TileDestroy down its first branch.
            _neighborTile.IsUserMoveable = false;
            Destroy(true, true, true, true);
        }
        else
        {
            canSwitchBackOnMatchFail = false;
        }
    }

    /// <summary>
    /// Destroy this tile (with or without effect).
    /// </summary>
    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, 
                                        bool useBulkFxSound = true)
    {
        // First pass of the two-step destroy: a later call finds useDestroyEffect cleared by
        // SpawnEffect and goes to the else branch.
        if (useDestroyEffect && useEffect)
        {
            isDestroying = true;
            
            if(OnColorBombTileDestroyed != null)
                OnColorBombTileDestroyed(this);

            TriggerTileAbility();
        }
        else
        {
            if (wasTappedFirst)
            {
                CatchTypes(tileType, theOtherTileSwitched.tileType);
            }

            #region TriggerProductionTriggerEvent
            Match3BoardPiece match3Piece = BoardPiece as Match3BoardPiece;
            if(match3Piece != null)
            {
                // Visits neighbour indices 0, 2, 4 and 6 of the eight, and notifies only those
                // whose tile has a neighbours listener.
                for(int i = 0; i < 8; i+=2)
                {
                    if(null != match3Piece.neighbors[i] && null != match3Piece.neighbors[i].Tile && match3Piece.neighbors[i].Tile.hasNeighboursListeners)
                    {
                        match3Piece.neighbors[i].Tile.cachedNeighboursListener.NeihgbourForceLaunch(BoardPiece, this);
                    }
                }
            }
            #endregion
            base.TileDestroy(false, usePoints, useSound, useBulkFxSound);
        }
    }

    #endregion

    #region TriggerTile required methods

    /// <summary>
    /// Starts the ColorBomb ability with the destroyColor.
    /// </summary>
    public override void TriggerTileAbility()
    {
        base.TriggerTileAbility();

        // The color is chosen again when none is set or when CheckIfColorInBoard reports the
        // current one absent.
        if (destroyColor == 0 || !CheckIfColorInBoard(destroyColor))
        {
            destroyColor = ChooseDestroyColor();
        }

        // Combined trigger special case -- no need for cage animation
        if(isTriggerCombined)
        {
            Match3Manager.Instance.triggersCombinedController.TriggerCombinedTilesLogic(this, theOtherTileSwitched);
        }
        else
        {
            SpawnEffect();
        }
    }

    /// <summary>
    /// Choses the destroy color.
    /// </summary>
    /// <returns>The destroy color.</returns>
    protected int ChooseDestroyColor()
    {
        // Chooses in three stages: colors the spawn controller counts as present, then colors of
        // colored trigger tiles on the board, then a random generic color. Example: if only colors
        // 1 and 3 have tiles, probableColors is {1, 3}, and Random.Range(0, 2) picks index 0 or 1
        // because its integer upper bound is exclusive.
        int color = 0;
        List<int> probableColors = new List<int>();

        // copy all colors
        for (int i = 0; i < Match3Manager.Instance.colorsAsset.colors.Count; i++)
        {
            if (Match3Manager.Instance.probabilisticSpawnController.NumTilesOfColor(i) > 0)
            {
                probableColors.Add(i);
            }
        }

        if (probableColors.Count <= 0)
        {
            // Indexed by tileColor and sized by the color asset's count, so each slot counts the
            // trigger tiles of that color.
            int[] cosasClor = new int[Match3Manager.Instance.colorsAsset.colors.Count];

            AbstractTile auxTile = null;
            for (int row = 0; row < board.numRows; row++)
            {
                for (int col = 0; col < board.numColumns; col++)
                {
                    // Null cells are skipped so the count reads only real board pieces.
                    if (board[row, col] == null)  // QA case
                    {
                        continue;
                    }
                    auxTile = board[row, col].Tile;
                    if(auxTile != null && auxTile.isTrigger && auxTile.tileColor != 0)
                    {
                        cosasClor[auxTile.tileColor]++;
                    }
                }
            }

            for(int i = 0; i < cosasClor.Length; i++)
            {
                if(cosasClor[i] > 0)
                {
                    probableColors.Add(i);
                }
            }
        }

        if (probableColors.Count <= 0)
        {
            // Last resort: one of the first maximumNumBoardColors entries of the generic color
            // table.
            color = RuleEntry.genericColors[UnityEngine.Random.Range(0, Match3Manager.Instance.ActiveBoard.boardRenderer.maximumNumBoardColors)];
        }
        else
        {
            color = probableColors[UnityEngine.Random.Range(0, probableColors.Count)];
        }

        return color;
    }

    /// <summary>
    /// Returns the target tiles by color.
    /// </summary>
    /// <returns>The target tiles by color.</returns>
    public List<AbstractTile> GetTargetTilesByColor()
    {
        // Scans row by row and keeps the tiles that the inherited color check accepts. Each kept
        // tile is flagged cantBeTarget, which AbstractActionForCrystalBomb.IsValidTarget also
        // rejects.
        List<AbstractTile> availableTiles = new List<AbstractTile>();

        // Reads the board from Match3Manager here, while the other scans use the inherited board
        // field.
        BoardData board = Match3Manager.Instance.boardData;
        for (int row = 0; row < board.numRows; row++)
        {
            for (int col = 0; col < board.numColumns; col++)
            {
                if (board[row, col] != null)
                {
                    AbstractTile tile = board[row, col].Tile;

                    if (IsValidTarget(tile, destroyColor))
                    {
                        availableTiles.Add(tile);
                        tile.cantBeTarget = true;
                    }
                }
            }
        }
        return availableTiles;
    }

    /// <summary>
    /// Returns the target normal tiles.
    /// </summary>
    /// <returns>The target normal tiles.</returns>
    public List<AbstractTile> GetTargetNormalTiles()
    {
        List<AbstractTile> availableTiles = new List<AbstractTile>();

        for (int row = 0; row < board.numRows; row++)
        {
            for (int col = 0; col < board.numColumns; col++)
            {
                if (board[row, col] != null)
                {
                    AbstractTile tile = board[row, col].Tile;

                    // Same scan as GetTargetTilesByColor, restricted to tiles of type 0.
                    if (IsValidTarget(tile, destroyColor) && tile.tileType == 0)
                    {
                        availableTiles.Add(tile);
                        tile.cantBeTarget = true;
                    }
                }
            }
        }
        return availableTiles;
    }

    /// <summary>
    /// Spawns the effect.
    /// </summary>
    public void SpawnEffect()
    {
        // Creates the trigger effect bound to this tile, then clears useDestroyEffect so the next
        // TileDestroy runs the plain destroy path.
        Transform effect = Instantiate(triggerEffect).transform;
        DestroyEffect destroyEffect = effect.GetComponent<DestroyEffect>();
        destroyEffect.InitAndLaunchEffect(this);
        useDestroyEffect = false;
    }

    #endregion
}
