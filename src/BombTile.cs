using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using UnityEngine;

/// <summary>
/// This tile can behaives just like a simple normal tile, but with the peculiarity that it can switch with otherTiles and destroy near tiles
/// that doesn't have triggers.
/// </summary>
public class BombTile : TriggerTile
{
    #region Delegates

    public delegate void BombTileDestroyed(AbstractTile tile);

    public static event BombTileDestroyed OnAnyBombTileDestroyed;

    #endregion

    #region Public Properties

    [Space(5), Header("Bomb properties")]
    public bool spawnTimeBomb = true;

    #endregion

    #region Unity Methods

    /// <summary>
    /// Uses the tile color as destroy color.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // The explosion clears this tile's own colour.
        destroyColor = tileColor;
    }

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

    public override void InitComponent()
    {
        base.InitComponent();
    }
    
    /// <summary>
    /// Destroy this tile (with or without effect).
    /// </summary>
    protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, 
                                        bool useBulkFxSound = true)
    {
        // The first destroy call with the effect enabled only starts the ability; SpawnEffect
        // clears useDestroyEffect, so the next call takes the plain-destroy path.
        if (useDestroyEffect && useEffect)
        {
            isDestroying = true;

            TriggerTileAbility();

            if (OnAnyBombTileDestroyed != null)
            {
                OnAnyBombTileDestroyed(this);
            }
        }
        else
        {
            if (spawnTimeBomb)
            {
                // The time bomb is put on the piece before the base destroy runs, so the cell is
                // filled again at once.
                BoardPiece.Tile = SpawnTimeBomb();
            }

            if (wasTappedFirst)
            {
                // Assumes theOtherTileSwitched is set whenever wasTappedFirst is true.
                CatchTypes(tileType, theOtherTileSwitched.tileType);
            }

            base.TileDestroy(false, usePoints, useSound, useBulkFxSound);
        }
    }

    #endregion

    #region TriggerTile required methods

    /// <summary>
    /// Starts the trigger tile ability coroutine.
    /// </summary>
    public override void TriggerTileAbility()
    {
        base.TriggerTileAbility();

        if (IsMoving)
        {
            // Stops a falling bomb at the next piece so that the explosion centres on a board
            // cell.
            gravity.stopAtNextBoardPiece = true;
        }

        StartCoroutine(LaunchTriggerTileAbility());
    }

    /// <summary>
    /// Coroutine that waits until this tile stops moving and then spawns the destroy effect.
    /// </summary>
    IEnumerator LaunchTriggerTileAbility()
    {
        // Waits for the fall to end so the effect spawns where the tile finally rests.
        while(IsMoving)
        {
            yield return null;
        }

        SpawnEffect();

        yield return null;
    }

    AbstractTile SpawnTimeBomb()
    {
        Match3BoardRenderer matchRenderer = boardRenderer as Match3BoardRenderer;
        
        // Spawns tile type 6 in this bomb's colour at the same board position.
        BombTile bombTile = matchRenderer.SpawnSpecificTileAt(BoardPiece.BoardPosition, 
                                                              6,
                                                              tileColor, false) as BombTile;
        // Gives the new bomb temporary immunity so the explosion that spawned it does not destroy
        // it straight away.
        bombTile.MakeTemporallyImmune();

        return bombTile;
    }

    /// <summary>
    /// Spawns the effect.
    /// </summary>
    void SpawnEffect()
    {
        Transform effect = Instantiate(triggerEffect).transform;
        DestroyEffect destroyEffect = effect.GetComponent<DestroyEffect>();
        destroyEffect.InitAndLaunchEffect(this);
        useDestroyEffect = false;
    }
    
    #endregion
}
