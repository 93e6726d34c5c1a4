/*
 * Blocker tile that can hold a hidden tile. When it is destroyed with no layers left and
 * hasSurprise set, a tile is spawned at its board position before the base destruction runs. The
 * spawned type and color come from toSpawnType and toSpawnColor, or from spawnData when
 * usesLevelEditorLogic is set. While hasSurprise is set, GetFinalTileType reports the type to
 * spawn.
 */
using UnityEngine;
using System;

public class SurpriseBlockerTile : BlockerTile 
{
	#region MEMBERS
    [Space(5)]
    [Header("SurpriseBlockerTile properties")]
    [HideInInspector]
	public TileSpawnData spawnData;
	[TileType]
	public int toSpawnType;
	[Colors]
	public int toSpawnColor;
    public bool hasSurprise;
    public bool usesLevelEditorLogic;


    public static System.Action<SurpriseBlockerTile> OnSurpriseBlockerTileDestroyed;
	#endregion

    #region GETTERS_AND_SETTERS
    public bool hasInnerTileData
    {
        get { return hasSurprise;}
        set { hasSurprise=value;}
    }
    #endregion
    
    #region PUBLIC_METHODS
	override public void InitComponent() 
	{
        base.InitComponent();
        // The renderer receives the layer count first, then whether a surprise is held.
        tileGraphicController.GetRendererComponent().Init(NumLayers, hasSurprise);
	}

    override protected void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
    {
        if(NumLayers == 0 && hasSurprise)
        {
            SpawnSurprise();
        }
        // Raised on every destruction, whether or not a tile was spawned.
        if(OnSurpriseBlockerTileDestroyed != null)
        {
            OnSurpriseBlockerTileDestroyed(this);
        }
        base.TileDestroy(useEffect, usePoints, useSound, useBulkFxSound);
    }

    override public void HittingTile()
	{
		(tileGraphicController.GetRendererComponent() as AbstractBlockerRenderer).HitBlocker();
		// Base hit handling runs only after the renderer has updated its hit graphics.
		base.HittingTile();

	}

	override public int GetFinalTileType()
	{
		int finalType = base.GetFinalTileType();
        if(hasSurprise)
        {
            finalType = toSpawnType;
        }
		return finalType;
	}
	#endregion

	#region PRIVATE_METHODS
	private void SpawnSurprise()
	{
        if(!usesLevelEditorLogic)
        {
            Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(BoardPiece.BoardPosition, toSpawnType, toSpawnColor, false);
        }
        else
        {
            Match3Manager.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(BoardPiece.BoardPosition, spawnData.toSpawnType, spawnData.toSpawnColor, false);
        }
	}

	#endregion
}
