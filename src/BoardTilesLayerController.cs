/*
 * Darkens a match-3 board for tutorial steps. It puts an overlay object over each board cell and a
 * background behind the board, then lifts that darkness from chosen cells, raises chosen tiles
 * into front render layers and blocks player moves. Public calls that change this state start
 * coroutines that wait on lockProcessing, so lock and unlock requests run one at a time. The first
 * lock builds the overlays from Match3Manager's active board, and later locks on the same board
 * reuse them. Each tile restyle is recorded as a mover so it can be undone, and each tile whose
 * movement was disabled is tracked so only those tiles are re-enabled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using ElmeNex.Core.Utils;

/// <summary>
/// Cell coordinates passed to the unlock and highlight calls. Equality and hashing go by value, so
/// two instances for the same row and column compare equal.
/// </summary>
[Serializable]
public class TutorialTileLayerInfo
{
	public int row;
	public int col;

	public TutorialTileLayerInfo(int row, int col)
	{
		this.row = row;
		this.col = col;
	}

	public override bool Equals(object obj)
	{
		TutorialTileLayerInfo other = obj as TutorialTileLayerInfo;

		if (other == null)
		{
			return false;
		}

		return other.row == row && other.col == col;
	}

	/// <summary>
	/// Combines both coordinates with the 23/31 scheme. For row 2, col 3: 23*31+2 = 715, then
	/// 715*31+3 = 22168. Overflow wraps under C#'s default unchecked arithmetic.
	/// </summary>
	public override int GetHashCode()
	{
		int hash = 23;
		hash = (hash * 31) + row;
		hash = (hash * 31) + col;

		return hash;
	}
}
	
public class TutorialBoardTilesLayerController : MonoBehaviour 
{
	//Constants
	private const string TILE_LAYERS_CONTENT_NAME = "TutorialTileLayer";

	private const string SORTING_LAYER_TILES = "Tiles";
	private const string SORTING_LAYER_TILEFRONT = "TileFront";

	private const string LAYER_BOARDTILE = "BoardTile";
	private const string LAYER_TUTORIALS = "Tutorials";

	public GameObject tileLayerPrefab;
	public GameObject backgroundPrefab;
	/// <summary>
	/// Z offset from the game camera at which each tile overlay is placed. With the camera at z -10
	/// and the default 10, overlays sit at z 0.
	/// </summary>
	public float distanceFromCamera = 10;

	#region Private Data
	/// <summary>
	/// Every overlay created by GenerateLayer. LockAllLogic treats a non-empty list as a sign that
	/// overlays already exist.
	/// </summary>
	private List<TutorialTileLayer> tileLayerControllers = new List<TutorialTileLayer>();

	/// <summary>
	/// One overlay per board cell, indexed [row, col] with the board's dimensions. Cells with no
	/// board slot or no tile stay null.
	/// </summary>
	private TutorialTileLayer[,] tileLayersMatrix;
	private Board activeBoard;
	private BoardData activeBoardData;
	private GameObject tutorialTileLayersContent;
	private GameObject backgroundContent;
	private TutorialEmptyLayer backgroundLayer;

	/// <summary>
	/// Held by whichever of the four logic coroutines is running. The others wait one frame at a
	/// time until it clears.
	/// </summary>
	private bool lockProcessing = false;
	/// <summary>
	/// True while LockAllBoardTilesMovement waits for the board to settle. LockAllLogic keeps
	/// lockProcessing until this drops.
	/// </summary>
	private bool lockingMovement = false;

	/// <summary>
	/// Holds only tiles this controller made unmovable. Unlocking therefore never re-enables a tile
	/// that was already unmovable before the lock.
	/// </summary>
	private List<AbstractTile> lockedMoveableBoardTiles = new List<AbstractTile>();
	/// <summary>
	/// Each mover keeps what it needs to undo one tile's layer change. The reset methods undo the
	/// changes and drop the movers.
	/// </summary>
	private List<TileGraphicsLayerMover> layerMovers = new List<TileGraphicsLayerMover>();
	/// <summary>
	/// Each mover keeps what it needs to undo one tile's sorting changes on its sprites, meshes and
	/// particles.
	/// </summary>
	private List<TileGraphicsSortingMover> graphicsMovers = new List<TileGraphicsSortingMover>();
	#endregion

	#region Unity
	void Awake()
	{
		
	}
    void OnDestroy()
    {
        StopAllCoroutines();
    }
	void OnDisable()
	{
		// Coroutines stop when the object is disabled, so the guard flags are released here.
		lockProcessing = false;
		lockingMovement = false;
	}
	#endregion

	#region Public
	/// <summary>
	/// Returns silently when the object is inactive, because Unity cannot start a coroutine there.
	/// The other coroutine-starting calls have the same guard. forceGeneration rebuilds the
	/// overlays even for the same board.
	/// </summary>
	public void LockAll( bool applyDarkness, bool forceGeneration = false )
	{
		if( !gameObject.activeInHierarchy )
		{
			return;
		}
		StartCoroutine( LockAllLogic( applyDarkness, forceGeneration ) );
	}
	public void UnlockAll()
	{
		if( !gameObject.activeInHierarchy )
		{
			return;
		}
		StartCoroutine( UnlockAllLogic() );
	}
	public void UnlockTiles( List<TutorialTileLayerInfo> unlockTiles, List<TutorialTileLayerInfo> highlightTiles = null )
	{
		if( !gameObject.activeInHierarchy )
		{
			return;
		}
		StartCoroutine( UnlockTilesLogic( unlockTiles, highlightTiles ) );
	}
	public void UnlockAllTiles()
	{
		if( !gameObject.activeInHierarchy )
		{
			return;
		}
		StartCoroutine( UnlockAllTilesLogic() );
	}
	public void UnlockBackground( bool affectPowerUps )
	{
		if( backgroundLayer != null )
		{
			backgroundLayer.Unlock( affectPowerUps );
		}
	}

	public void LockBackground( bool affectPowerUps )
	{
		if( backgroundLayer != null )
		{
			backgroundLayer.Lock( affectPowerUps );
		}
	}

	/// <summary>
	/// Runs at once rather than queuing behind lockProcessing. It raises each listed tile to the
	/// front layers, skipping null entries and off-board coordinates. It then shows the darkening
	/// background and deactivates the power-ups.
	/// </summary>
	public void HighlightTiles( List<TutorialTileLayerInfo> highlightTiles )
	{
		if( highlightTiles != null )
		{
			for( int a = 0; a < highlightTiles.Count; ++a )
			{
				TutorialTileLayerInfo boardTileLayerInfo = highlightTiles[a];
				if( boardTileLayerInfo == null )
				{
					continue;
				}
				int row = boardTileLayerInfo.row;
				int col = boardTileLayerInfo.col;
				HighlightBoardTile( row, col );
			}
		}
		LockBackground( true );
	} 
	#endregion

	#region Private
	private IEnumerator LockAllLogic( bool applyDarkness, bool forceGeneration = false  )
	{
		while( lockProcessing )
		{
			yield return null;
		}
		lockProcessing = true;
			// Reuses the current overlays only when the board has not changed since they were
			// built and some exist. Otherwise it rebuilds from Match3Manager's current board,
			// refreshing activeBoard and activeBoardData first because GenerateLayer and the
			// getters read them.
			if( !forceGeneration && activeBoard != null && activeBoard == Match3Manager.Instance.ActiveBoard && tileLayerControllers.Count > 0 )
			{
				LockCurrentLayer( applyDarkness );
			}
			else
			{
				activeBoard = Match3Manager.Instance.ActiveBoard;
				activeBoardData = Match3Manager.Instance.boardData;
				GenerateLayer( applyDarkness );
			}
			// Movement locking runs as its own coroutine because it waits for the board to settle.
			// This coroutine keeps lockProcessing until that finishes, so a following unlock
			// cannot interleave.
			StartCoroutine( LockAllBoardTilesMovement() );
			while( lockingMovement )
			{
				yield return null;
			}
		lockProcessing = false;
	}
	private IEnumerator UnlockAllLogic()
	{
		while( lockProcessing )
		{
			yield return null;
		}
		lockProcessing = true;
			// This only starts another coroutine, which finds lockProcessing still set and waits a
			// frame. The background and movement are unlocked here first, and the tile overlays,
			// restyles and movers are reset on a later frame.
			UnlockAllTiles();
			UnlockBackground( true );

			UnLockAllBoardTilesMovement();
		lockProcessing = false;
	}
	private IEnumerator UnlockTilesLogic( List<TutorialTileLayerInfo> unlockTiles, List<TutorialTileLayerInfo> highlightTiles = null )
	{
		while( lockProcessing )
		{
			yield return null;
		}
		lockProcessing = true;
			if( unlockTiles == null )
			{
				lockProcessing = false;
				yield break;
			}
			// Darkens every tile first and then lifts the listed ones, so visually exactly these
			// tiles end up unlocked whatever the earlier state was. Highlighted tiles are then
			// pushed to the front layers.
			LockCurrentLayer( true );
			TutorialTileLayerInfo boardTileLayerInfo;
			for( int a = 0; a < unlockTiles.Count; ++a )
			{
				boardTileLayerInfo = unlockTiles[a];
				if( boardTileLayerInfo == null )
				{
					continue;
				}
				int row = boardTileLayerInfo.row;
				int col = boardTileLayerInfo.col;
				UnlockTile( row, col );
			}
			if( highlightTiles != null )
			{
				for( int a = 0; a < highlightTiles.Count; ++a )
				{
					boardTileLayerInfo = highlightTiles[a];
					if( boardTileLayerInfo == null )
					{
						continue;
					}
					int row = boardTileLayerInfo.row;
					int col = boardTileLayerInfo.col;
					HighlightBoardTile( row, col );
				}
			}
		lockProcessing = false;
	}
	private IEnumerator UnlockAllTilesLogic()
	{
		while( lockProcessing )
		{
			yield return null;
		}
		lockProcessing = true;
			// There is nothing to unlock before the first LockAll has built the overlays and
			// captured the board data.
			if( activeBoardData == null || tileLayersMatrix == null )
			{
				lockProcessing = false;
				yield break;
			}
			for( int a = 0; a < activeBoardData.numRows; ++a )
			{
				for( int b = 0; b < activeBoardData.numColumns; ++b )
				{
					if( activeBoardData[a, b] == null )
					{
						continue;
					}
					UnlockTile( a, b );
				}
			}
			// Per-tile resets remove one mover of each kind per tile. These calls undo and drop
			// every mover left, for example the second pair on a tile that was both darkened and
			// highlighted.
			ResetAllLayers();
			ResetAllSortingLayers();
		lockProcessing = false;
	}

	private void GenerateLayer( bool applyDarkness )
	{
		// Tears down the previous overlays and background before creating new ones. The new
		// overlays are grouped under one object parented to the board.
		DestroyAll();
		
		var boardData = Match3Manager.Instance.boardData;
		// Sized from the current board so that GetTileLayer's bounds check matches the board's
		// rows and columns.
		tileLayersMatrix = new TutorialTileLayer[boardData.numRows, boardData.numColumns];

		Camera camera = Match3Manager.Instance.gameCamera;

		tutorialTileLayersContent = new GameObject( TILE_LAYERS_CONTENT_NAME );
		tutorialTileLayersContent.transform.SetParent( activeBoard.transform  );

		for( int a = 0; a < boardData.numRows; ++a )
		{
			for( int b = 0; b < boardData.numColumns; ++b )
			{
				if( boardData[a, b] == null )
				{
					continue;
				}
				if( boardData[a, b].Tile != null )
				{
					GenerateTileLayer( boardData[a, b].Tile, camera, tutorialTileLayersContent, a, b  ); //generate for each board tile
				}
			}
		}

		// Passes the board's parent, and GenerateBackground attaches the background one level
		// further up, to the board's grandparent.
		GenerateBackground( activeBoard, camera, activeBoard.transform.parent.gameObject );

		if( applyDarkness )
		{
			LockBackground( true );
		}
		else
		{
			UnlockBackground( false );
		}
	}
	private void DestroyAll()
	{
		tileLayerControllers.Clear();
		tileLayersMatrix = null;
		
		// DestroyImmediate removes the old objects within this frame, before the replacements are
		// created.
		DestroyImmediate( tutorialTileLayersContent );
		if( backgroundContent != null )
		{
			DestroyImmediate( backgroundContent );
		}
		backgroundLayer = null;
	}

	private void GenerateTileLayer( AbstractTile boardTile, Camera camera, GameObject parent, int row, int col )
	{
		if( tileLayerPrefab == null )
		{
			return;
		}
		// The prefab's component is read only to confirm the prefab has one. The controller stored
		// is the one on the instantiated copy.
		TutorialTileLayer controller = tileLayerPrefab.GetComponent<TutorialTileLayer>();
		if( controller == null )
		{
			return;
		}

		Vector3 cameraPos = camera.transform.position ;
		Vector3 boardTilePos = boardTile.transform.position ;

		GameObject newTileLayer = Instantiate( tileLayerPrefab ) as GameObject;
		newTileLayer.transform.SetParent( parent.transform );

		// Keeps the tile's x and y but sets z relative to the camera rather than the board.
		newTileLayer.transform.position = new Vector3( boardTilePos.x,
														boardTilePos.y,
														cameraPos.z + distanceFromCamera ); //Uses a distance from camera value to support multiple cameras situations
		
		controller = newTileLayer.GetComponent<TutorialTileLayer>();
		tileLayerControllers.Add( controller );

		tileLayersMatrix[row,col] = controller;
	}
	#endregion

	#region Private
	/// <summary>
	/// Changes visuals only: it darkens each existing cell's overlay and drops its tile into the
	/// back layers, without touching movement.
	/// </summary>
	private void LockCurrentLayer( bool applyDarkness )
	{
		if( activeBoardData == null || tileLayersMatrix == null )
		{
			return;
		}
		for( int a = 0; a < activeBoardData.numRows; ++a )
		{
			for( int b = 0; b < activeBoardData.numColumns; ++b )
			{
				if( activeBoardData[a, b] == null )
				{
					continue;
				}
				LockTile( a, b );
			}
		}
		if( applyDarkness )
		{
			LockBackground( true );
		}
		else
		{
			UnlockBackground( false );
		}
	}

	private void UnlockTile( int row, int col )
	{
		// Undoes the overlay, then both restyles, then re-enables movement if this controller
		// disabled it.
		UnlockTileLayer( row, col );
		ResetBoardTile( row, col );

		UnlockBoardTileMovement( row, col );
	}
	private void LockTile( int row, int col )
	{
		LockTileLayer( row, col );
		DarkenBoardTile( row, col );
	}
	#endregion

	#region Set
	private void UnlockTileLayer( int row, int col )
	{
		TutorialTileLayer tileLayer = GetTileLayer( row, col );
		if( tileLayer != null )
		{
			tileLayer.Unlock();
		}
	}
	private void LockTileLayer( int row, int col )
	{
		TutorialTileLayer tileLayer = GetTileLayer( row, col );
		if( tileLayer != null )
		{
			tileLayer.Lock();
		}
	}
	private void HighlightBoardTile( int row, int col )
	{
		AbstractTile boardTile = GetBoardTile( row, col );
		if( boardTile == null )
		{
			return;
		}
		ApplyLayerInBoardTile( boardTile, LAYER_TUTORIALS );
		ApplySortingLayerInBoardTile( boardTile, SORTING_LAYER_TILEFRONT );
	}
	private void DarkenBoardTile( int row, int col )
	{
		AbstractTile boardTile = GetBoardTile( row, col );
		if( boardTile == null )
		{
			return;
		}
		ApplyLayerInBoardTile( boardTile, LAYER_BOARDTILE );
		ApplySortingLayerInBoardTile( boardTile, SORTING_LAYER_TILES );
	}
	private void ResetBoardTile( int row, int col )
	{
		AbstractTile boardTile = GetBoardTile( row, col );
		if( boardTile == null )
		{
			return;
		}
		ResetLayerInBoardTile( boardTile );
		ResetSortingLayerInBoardTile( boardTile );
	}

	private void ApplyLayerInBoardTile( AbstractTile boardTile, string layer )
	{
		// Records a new mover on every call, even if the tile already has one.
		TileGraphicsLayerMover newMover = new TileGraphicsLayerMover( boardTile );
		newMover.ChangeLayers( layer );
		layerMovers.Add( newMover );
	}
	private void ResetLayerInBoardTile( AbstractTile boardTile )
	{
		// Find returns the first mover recorded for this tile, so only that one is undone and
		// removed here.
		TileGraphicsLayerMover oldMover = layerMovers.Find( x => x.tile == boardTile );
		if( oldMover == null )
		{
			return;
		}
		oldMover.ResetLayers();
		layerMovers.Remove( oldMover );
	}

	private void ApplySortingLayerInBoardTile( AbstractTile boardTile, string sortingLayer )
	{
		TileGraphicsSortingMover newMover = new TileGraphicsSortingMover( boardTile );
		newMover.ChangeSortingLayerOnSprites( sortingLayer );
		newMover.ChangeSortingLayerOnMeshes( sortingLayer );
		newMover.ChangeSortingLayerOnParticles( sortingLayer );
		// On top of the sorting-layer change, sorting orders are pushed up by 5 on sprites and by
		// 20 on meshes and particles.
		newMover.PushSortingOrdersOnSprites( 5 );
		newMover.PushSortingOrdersOnMeshes( 20 );
		newMover.PushSortingOrdersOnParticles( 20 );
		graphicsMovers.Add( newMover );
	}
	private void ResetSortingLayerInBoardTile( AbstractTile boardTile )
	{
		TileGraphicsSortingMover oldMover = graphicsMovers.Find( x => x.tile == boardTile );
		if( oldMover == null )
		{
			return;
		}
		oldMover.ResetGraphicsSortings();
		graphicsMovers.Remove( oldMover );
	}

	private void ResetAllLayers()
	{
		TileGraphicsLayerMover mover;
		for( int a = 0; a < layerMovers.Count; ++a )
		{
			mover = layerMovers[a];
			if( mover == null )
			{
				continue;
			}
			mover.ResetLayers();
		}
		layerMovers.Clear();
	}

	private void ResetAllSortingLayers()
	{
		TileGraphicsSortingMover mover;
		for( int a = 0; a < graphicsMovers.Count; ++a )
		{
			mover = graphicsMovers[a];
			if( mover == null )
			{
				continue;
			}
			mover.ResetGraphicsSortings();
		}
		graphicsMovers.Clear();
	}

	private void LockBoardTileMovement( int row, int col )
	{
		AbstractTile boardTile = GetBoardTile( row, col );
		if( boardTile == null )
		{
			return;
		}
		if( boardTile.IsUserMoveable )
		{
			boardTile.IsUserMoveable = false;
			lockedMoveableBoardTiles.Add( boardTile );
		}
	}
	private void UnlockBoardTileMovement( int row, int col )
	{
		AbstractTile boardTile = GetBoardTile( row, col );
		if( boardTile == null )
		{
			return;
		}
		// Both conditions are required. A tile that was unmovable before the lock, or that was
		// made movable by something else since, is left alone.
		if( !boardTile.IsUserMoveable && lockedMoveableBoardTiles.Contains( boardTile ) )
		{
			boardTile.IsUserMoveable = true;
			lockedMoveableBoardTiles.Remove( boardTile );
		}
	}
	#endregion

	#region Getters
	private TutorialTileLayer GetTileLayer( int row, int col )
	{
		if( tileLayersMatrix == null )
		{
			return null;
		}
		// Returns null for a missing matrix, out-of-range coordinates or a cell without an
		// overlay, so callers need only one null check.
		if( row < 0 || row >= tileLayersMatrix.GetLength( 0 ) ||
			col < 0 || col >= tileLayersMatrix.GetLength( 1 ) || tileLayersMatrix[row,col] == null )
		{
			return null;
		}
		return tileLayersMatrix[row,col];
	}
	private AbstractTile GetBoardTile( int row, int col )
	{
		if( activeBoardData == null )
		{
			return null;
		}
		// Returns null outside the stored board data or for an empty slot. A slot without a tile
		// also yields null through Tile.
		if( row < 0 || row >= activeBoardData.numRows ||
			col < 0 || col >= activeBoardData.numColumns || activeBoardData[row, col] == null )
		{
			return null;
		}
		var boardTile = activeBoardData[row, col].Tile;
		return boardTile;
	}

	private void GenerateBackground( Board board, Camera camera, GameObject parent )
	{
		if( backgroundPrefab == null )
		{
			return;
		}
		TutorialEmptyLayer controller = backgroundPrefab.GetComponent<TutorialEmptyLayer>();
		if( controller == null )
		{
			return;
		}

		Vector3 cameraPos = camera.transform.position ;
		Vector3 parentPos = board.transform.position ;

		GameObject bg = Instantiate( backgroundPrefab ) as GameObject;
		bg.transform.SetParent( parent.transform.parent );

		// Centres the background on the camera in x and y but places it at the board's depth.
		bg.transform.position = new Vector3( cameraPos.x,
											cameraPos.y,	
											parentPos.z );
		backgroundContent = bg;
		backgroundLayer = bg.GetComponent<TutorialEmptyLayer>();
	}
	#endregion

	#region Board Tiles Locking
	private void UnLockAllBoardTilesMovement()
	{
		if( activeBoardData == null )
		{
			return; 
		}
		for( int col = 0; col < activeBoardData.numColumns; col++ )
		{
			for( int row = 0; row < activeBoardData.numRows; row++ )
			{
				UnlockBoardTileMovement( row, col );
			}
		}
		lockedMoveableBoardTiles.Clear();
	}
	private IEnumerator LockAllBoardTilesMovement()
	{
		lockingMovement = true;
		// Checks once per frame end until the board logic reports stable and no shuffle or
		// post-shuffle stabilizing is running.
		while( !Match3Manager.Instance.logic.IsBoardStable || Match3Manager.Instance.boardShuffleController.IsBoardReshuffling || Match3Manager.Instance.boardShuffleController.IsBoardPostShuffleStabilizing )
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame(); //el wait sale antes que el update que pone el InBoard en false
		// Uses the activeBoardData captured by LockAllLogic. This loop goes column by column,
		// which does not change the result.
		for( int col = 0; col < activeBoardData.numColumns; col++ )
		{
			for( int row = 0; row < activeBoardData.numRows; row++ )
			{
				LockBoardTileMovement( row, col );
			}
		}
		lockingMovement = false;
	} 
	#endregion
}
