/*
 * A cage panel covers a group of board pieces and blocks them and their tiles until it has taken
 * as many hits as its lives. InitComponent collects the covered pieces, either from rectangular
 * zones or from an explicit list, and caches and blocks the ones no other panel has blocked yet.
 * It also attaches NeighbourMatchesListener components to edge pieces, spawns cover graphics and
 * an auxiliary tile, and subscribes to board events. Hits come from three sources: matches
 * destroyed next to an edge listener, bomb or directional effects that finish after touching a
 * cover collider, and destruction of the auxiliary tile. At zero lives the panel restores the
 * cached properties, removes its listeners and destroys itself. The static lists are shared by
 * every panel, so overlapping panels block a piece or tile once, and layers decide which panel
 * receives a hit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;

public class IrregularCagePanel : MonoBehaviour
{

    /// <summary>
    /// Tiles already blocked by some panel. A later overlapping panel skips these, so only the
    /// first panel caches and restores their original properties.
    /// </summary>
    public static List<AbstractTile> alreadyBlockedTiles = new List<AbstractTile>();
    /// <summary>
    /// Pieces already blocked by some panel, with the same first-panel-wins rule as
    /// alreadyBlockedTiles.
    /// </summary>
    public static List<Match3BoardPiece> alreadyBlockedPieces = new List<Match3BoardPiece>();
    /// <summary>
    /// Every panel's listeners with the layer of the panel that added them; EvaluateIsValidListener
    /// uses it to let the highest layer win on a shared tile or piece.
    /// </summary>
    public static ListenersCollection listenersCollection = new ListenersCollection();
    /// <summary>
    /// Tiles whose destruction next to a valid listener counts as a hit without a match of three;
    /// emptied on every stable board.
    /// </summary>
    public static List<AbstractTile> tilesToCountOutOfMatch = new List<AbstractTile>();
    /// <summary>
    /// Live panels, added in Awake and removed in OnDestroy; CanEffectHitPanel compares layers
    /// across all of them.
    /// </summary>
    public static List<IrregularCagePanel> allCagePanels = new List<IrregularCagePanel>();

	#region Delegate

	public static event System.Action<IrregularCagePanel> OnIrregularCagePanelDestroyed;

	#endregion

	#region * - - - - - VARIABLES - - - - *
	[Header("UI Counter Panel")]
	public UICounterPanelData uiCounterPanelData;
	[Space(5)]
	public GameObject uiCounterPanelPrefab;
	public Vector3 uiCounterPositionOffset;
	public Transform uiTransformRef;
	[Header("Cage Panel")]
    public GameObject pieceGraphicCoverPrefab;
    public GameObject auxiliarTilePrefab;
	public Animator myAnimator;

	/// <summary>
	/// Every piece inside the panel's area, including pieces another panel blocked first.
	/// </summary>
	[HideInInspector] public List<AbstractTile> coveredTiles;
	[HideInInspector] public List<AbstractBoardPiece> allCoveredPieces;
	[HideInInspector] public AbstractTile auxiliarTile;
	
	/// <summary>
	/// Only the pieces this panel blocked itself, each with its pre-block properties so
	/// UnblockAllAfectedTilesAndPieces can restore them.
	/// </summary>
	private List<PanelCachedPieceProperties> affectedPieces;
	private List<NeighbourMatchesListener> listeners;
	private List<CachedTileProperties> trapedTiles;
    /// <summary>
    /// Tiles of matches already counted during the current cascade, so other tiles of the same
    /// match reported by other listeners do not hit again; cleared on a stable board.
    /// </summary>
    private List<AbstractTile> matchedTiles;
	private GameObject uiCounterPanelInstance;
	private UICounterPanel counter;
	private int lives;
	private int layer;
    /// <summary>
    /// Set once lives run out, so hits arriving during the die animation are ignored.
    /// </summary>
    private bool pendingDestruction;
	private bool isInit;
    private List<GameObject> allCoverGraphics;
	private List<BoxCollider> allCoversColliders;
	/// <summary>
	/// Effects already subscribed, so an effect touching several cover colliders finishes into a
	/// single hit.
	/// </summary>
	private List<DestroyEffect> effectsHitBy;
	/// <summary>
	/// Occupancy grid of the panel's bounding box, indexed [row - minRow, col - minCol], used to
	/// shape the cover graphics.
	/// </summary>
	private bool [,] cells;
	/// <summary>
	/// Sentinels 999 and -1 make the first zone always replace the bounds.
	/// </summary>
	private int minRow = 999;
	private int maxRow = -1;
	private int minCol = 999;
	private int maxCol = -1;
	#endregion

	#region * - - - - PUBLIC PROPERTIES - - - - *
	public int Layer { get{ return layer; } }
	public bool IsInit { get{ return isInit; } }
	#endregion

	#region * - - - - - MONO BEHAVIOUR API - - - -*
	/// <summary>
	/// The lists are created here so they exist before InitComponent, and the panel joins
	/// allCagePanels even if it is never configured.
	/// </summary>
	private void Awake ()
	{
        affectedPieces = new List<PanelCachedPieceProperties>();
        listeners = new List<NeighbourMatchesListener>();
        trapedTiles = new List<CachedTileProperties>();
        matchedTiles = new List<AbstractTile>();
        coveredTiles = new List<AbstractTile>();
        allCoveredPieces = new List<AbstractBoardPiece>();
        allCoverGraphics = new List<GameObject>();
		allCoversColliders = new List<BoxCollider>();
		effectsHitBy = new List<DestroyEffect>();
        allCagePanels.Add(this);
        
	}

	/// <summary>
	/// Unsubscribing is harmless when InitComponent never subscribed; if RemoveAllListeners already
	/// ran, the listeners list is empty and the loop does nothing.
	/// </summary>
	private void OnDestroy ()
	{
		if (counter != null)
			Destroy (counter.gameObject);			

        foreach (NeighbourMatchesListener index in listeners)
        {
			if (index != null) {
				index.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
				listenersCollection.Remove (index);
			}			
		}	

        allCagePanels.Remove(this);
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		IrregularPanelTriggerListener.OnIrregularPanelTriggerEnter -= HandleOnIrregularPanelTriggerEnter;
		StopAllCoroutines ();
	}
	#endregion	

	#region * - - - - - CALLBACKS - - - - - 
    /// <summary>
    /// Compares against every panel, not just overlapping ones. With panels on layers 0 and 1, only
    /// the layer 1 panel takes effect hits until it is destroyed.
    /// </summary>
    private bool CanEffectHitPanel ()
    {
        foreach (IrregularCagePanel index in allCagePanels)
        {
            if (index.layer > layer)
                return false;      
        }
        return true;
    }

	/// <summary>
	/// Counts a hit in either of two cases, both requiring a listener valid for this layer and a
	/// tile not yet counted. The first case is a tile from a match of at least three; the second is
	/// a tile listed in tilesToCountOutOfMatch.
	/// </summary>
	private void HandleOnNeighborTileDestroy (NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
	{
		if (tile != null && tile.IsMatched && tile.matchedWithTiles.Count >= 3 && !matchedTiles.Contains (tile) && listenersCollection.EvaluateIsValidListener(listener, layer)) {
			matchedTiles.AddRange (tile.matchedWithTiles);
			HitCagePanel ();
		}else if (tile != null && !matchedTiles.Contains (tile) && listenersCollection.EvaluateIsValidListener(listener, layer) && tilesToCountOutOfMatch.Contains (tile)) {
			matchedTiles.AddRange (tile.matchedWithTiles);
			HitCagePanel ();
			// Removing the tile from the shared list stops every other panel from counting it as
			// well.
			tilesToCountOutOfMatch.Remove (tile);
		}
	}
	
	/// <summary>
	/// Resets the per-cascade state; the auxiliary tile becomes targetable only when every listener
	/// of this panel is valid for its layer, which is also the case when the panel has no
	/// listeners.
	/// </summary>
	private void HandleOnStableBoard ()
	{
		matchedTiles.Clear ();
		if (tilesToCountOutOfMatch.Count > 0)
			tilesToCountOutOfMatch.Clear ();

		bool canUnShuffleTile = true;

		foreach (NeighbourMatchesListener index in listeners) {
            if (!listenersCollection.EvaluateIsValidListener(index, layer))
            {
				canUnShuffleTile = false;
                break;
			}
		}
		if (canUnShuffleTile)
			auxiliarTile.cantBeTarget = false;
	}

    /// <summary>
    /// The hit lands when the effect finishes, not on contact; unsubscribing and forgetting the
    /// effect keeps it from hitting twice.
    /// </summary>
    private void HandleOnCollidedEffectFinished(DestroyEffect _effect)
    {
        HitCagePanel();
        _effect.OnEffectFinished -= HandleOnCollidedEffectFinished;
        effectsHitBy.Remove(_effect);
    }

	/// <summary>
	/// Reacts only to the auxiliary tile, and defers the hit to the callback given to
	/// LockDestroyTurn.
	/// </summary>
	private void HandleOnAnyTileDestroyed (AbstractTile tile)
	{
		if (tile == auxiliarTile)
			ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.match3TurnDirector.LockDestroyTurn (this, Match3TurnDirector.TurnStates.Basic, 0, delegate() {
				OnAnyTileDestroyed (tile);
			});
	}

	/// <summary>
	/// A fresh auxiliary tile replaces the destroyed one; it starts untargetable until the next
	/// qualifying stable board.
	/// </summary>
	private void OnAnyTileDestroyed (AbstractTile tile)
	{
		HitCagePanel ();
		SpawnAuxiliarTileAndPlaceIt ();
	}

	private void HandleOnIrregularPanelTriggerEnter (IrregularPanelTriggerListener arg1, Collider arg2)
	{
		// The event fires for every panel's covers, so it is filtered to this panel's own
		// colliders. The DestroyEffect is expected on the other collider's parent.
		if (allCoversColliders.Contains (arg1.boxCollider) && CanEffectHitPanel ()) {	
            DestroyEffect destroyEffect = arg2.transform.parent.GetComponent<DestroyEffect>();
            if (destroyEffect != null && !effectsHitBy.Contains(destroyEffect))
            {
                if (destroyEffect is SWDestroyEffect_Bomb || destroyEffect is SWDestroyEffect_Directional)
                {  
                    destroyEffect.OnEffectFinished += HandleOnCollidedEffectFinished;
                    effectsHitBy.Add(destroyEffect);
                }
            }
		}
	}
	#endregion


	#region * - - - - - PUBLIC METHODS - - - - - -

    /// <summary>
    /// The counter is assigned before the coroutine's first yield, so it is set as soon as this
    /// returns, and HitCagePanel needs it. Lives are read after the wait, so InitComponent should
    /// have run by then.
    /// </summary>
    public void ShowUICounter ()
    {
        StartCoroutine(InstantiateUICounter());
    }

	protected IEnumerator InstantiateUICounter ()
	{
		// Repeated calls reuse the existing counter instance.
		if (uiCounterPanelInstance == null)
			uiCounterPanelInstance = (GameObject)Instantiate (uiCounterPanelPrefab);

		counter = uiCounterPanelInstance.GetComponentInChildren<UICounterPanel> (true);

		yield return new WaitUntil (() => Singleton<SWGame>.Instance.UI != null);

		// The counter starts from the current lives.
		uiCounterPanelData.tilePair = new DestroyTilesPair (0, false, 0, lives, lives, null);
		counter.InitComponent (uiCounterPanelData);
		counter.transform.localScale = Vector3.one;
	}

    public void InitComponent(IrregularCagePanelConfiguration conf)
    {
		if (!Match3Manager.IsInstanceValid) {
			Debug.Log ("The cage panel can not be configured with this coords", Debug.Priority.High);
			return;
		}
        lives = conf.lives;
        layer = conf.layer;
        uiCounterPositionOffset = conf.uiCounterPositionOffset;
        SpawnAuxiliarTileAndPlaceIt();
        // Must run before BlockAllAffectedTilesAndPieces, which iterates affectedPieces, and
        // before InitializeGraphics, which needs cells and the bounds.
        CollectAffectedBoardPieces(conf);        
        BlockAllAffectedTilesAndPieces();
        // The panel is anchored at the first covered piece, so at least one piece must have been
        // collected.
        transform.position = allCoveredPieces[0].transform.position;
        uiTransformRef.position = allCoveredPieces[0].transform.position + uiCounterPositionOffset;
		InitializeGraphics ();

		Match3Logic.OnStableBoard += HandleOnStableBoard;
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		IrregularPanelTriggerListener.OnIrregularPanelTriggerEnter += HandleOnIrregularPanelTriggerEnter;
		isInit = true;
		// Lowers z by 0.1 per layer; for example, layer 2 shifts the panel by 0.2 so stacked
		// panels get distinct depths.
		this.transform.position = new Vector3 (this.transform.position.x, this.transform.position.y, this.transform.position.z - (layer*0.1f));
    }

	/// <summary>
	/// Builds one cover per covered piece; its neighbour flags are computed in bounding-box
	/// coordinates.
	/// </summary>
	private void InitializeGraphics ()
	{
		int piecesCount = allCoveredPieces.Count;
		for (int i = 0; i < piecesCount; i++) {
			GameObject cover = SpawnCoverGraphic (allCoveredPieces[i].transform.position);
			bool [] neighBors = GetNeighbors (allCoveredPieces[i].BoardPosition.row - minRow, allCoveredPieces[i].BoardPosition.col - minCol );
			IrregularPanelTriggerListener trigger = cover.GetComponent<IrregularPanelTriggerListener>();
			trigger.SetGraphicConfiguration(neighBors);
			allCoverGraphics.Add (cover);
			allCoversColliders.Add(cover.GetComponent<BoxCollider>());
		}
	}

	/// <summary>
	/// Each index 0..7 is cast to a LinkSense value. Only the panel's own cells count as
	/// neighbours, not the rest of the board.
	/// </summary>
	private bool [] GetNeighbors (int row, int col)
	{
		bool [] neighBors = new bool[8];
		for (int i = 0; i < 8; i++) {
			BoardPieceRenderer.LinkSense sense = (BoardPieceRenderer.LinkSense)System.Enum.ToObject (typeof(BoardPieceRenderer.LinkSense), i);
			neighBors[i] = FindNearPiece (row, col, sense);
		}
		return neighBors;
	}

	protected bool FindNearPiece (int row, int col, BoardPieceRenderer.LinkSense sense)
	{
		bool isIn = false;
		// x holds the row and y holds the column; targets outside the grid stay false.
		Vector2 target = new Vector2 (row, col) + BoardPieceRenderer.GetSenseDir (sense);
			if (target.x >= 0 && target.x < cells.GetLength (0) && target.y >= 0 && target.y < cells.GetLength (1))
				isIn = (bool)cells [Mathf.FloorToInt (target.x), Mathf.FloorToInt (target.y)];
		return isIn;
	}

    public int GetLivesLeft()
    {
        return lives;
    }

	private GameObject SpawnCoverGraphic (Vector3 spawnPos)
	{
		// Parenting to the panel moves and destroys the cover together with it.
		GameObject cover = (GameObject)Instantiate (pieceGraphicCoverPrefab);
		cover.transform.SetParent (transform);
		cover.transform.position = spawnPos;
		return cover;
	} 

    /// <summary>
    /// Fills allCoveredPieces, coveredTiles and cells for every piece and affectedPieces only for
    /// pieces not yet blocked. It then adds one listener to each piece with a neighbour outside the
    /// panel. A missing board piece, a null entry or a duplicate (for example from overlapping
    /// zones) logs an error and returns before any listener is added.
    /// </summary>
    private void CollectAffectedBoardPieces(IrregularCagePanelConfiguration conf)
    {
        BoardData boardData = null;
		bool lastPiece = false;
        List<Match3BoardPiece> affectedPiecesInRange = new List<Match3BoardPiece>();
        List<PanelCachedPieceProperties> pieces = new List<PanelCachedPieceProperties>();
	    NeighbourMatchesListener listenerToAdd = null;
	    
        if (Match3Manager.IsInstanceValid)
            boardData = Match3Manager.Instance.boardData;

        if (conf.useZones)
        {
			// The bounding box is the union of the zones. Zones spanning rows 2-4 and 3-6 and cols
			// 1-2 and 4-5 give rows 2..6 and cols 1..5, so cells is 5x5.
			for (int i = 0; i < conf.zones.Count; i++) {
				if (minRow >= conf.zones[i].rangeOriginRow)
					minRow = conf.zones[i].rangeOriginRow;
				if (maxRow <= conf.zones[i].rangeEndRow)
					maxRow = conf.zones[i].rangeEndRow;
				if (minCol >= conf.zones[i].rangeOriginCol)
					minCol = conf.zones[i].rangeOriginCol;
				if (maxCol <= conf.zones[i].rangeEndCol)
					maxCol = conf.zones[i].rangeEndCol;
			}
			cells = new bool[maxRow+1-minRow, maxCol+1-minCol];
            foreach (BoardZone index in conf.zones) {
                for (int i = index.rangeOriginRow; i <= index.rangeEndRow; i++)
                {
                    for (int j = index.rangeOriginCol; j <= index.rangeEndCol; j++)
                    {
                        if (boardData[i, j] != null && !allCoveredPieces.Contains(boardData[i, j]))
                        {
                            allCoveredPieces.Add(boardData[i, j]);
							cells[i-minRow, j-minCol] = true;
                            pieces.Add(new PanelCachedPieceProperties(boardData[i, j] as Match3BoardPiece));                     
                            
                            if (boardData[i, j].Tile != null)
                                coveredTiles.Add(boardData[i, j].Tile);
                            
                            if (!alreadyBlockedPieces.Contains(boardData[i, j] as Match3BoardPiece))
                            {
                                affectedPieces.Add(new PanelCachedPieceProperties(boardData[i, j] as Match3BoardPiece));
                                alreadyBlockedPieces.Add (boardData[i,j] as Match3BoardPiece);
                            }                           
                        }
                        else
                        {
							Debug.Log("This panel is out of bounds", Debug.Priority.High);
							affectedPieces.Clear();
                            return;
                        }
                    }
                }
            }
        }
        else
        {
			// In list mode the bounds come from the configuration, and each piece's position is
			// offset by them into cells.
			minRow = conf.minRow; maxRow = conf.maxRow; minCol = conf.minCol; maxCol = conf.maxCol;
			cells = new bool[maxRow+1-minRow, maxCol+1-minCol];
			for (int i = 0; i < conf.pieces.Count; i++) {
				if (conf.pieces[i] != null && !allCoveredPieces.Contains(conf.pieces[i])) {
					allCoveredPieces.Add(conf.pieces[i]);
					cells[conf.pieces[i].BoardPosition.row-minRow, conf.pieces[i].BoardPosition.col-minCol] = true;
					pieces.Add(new PanelCachedPieceProperties(conf.pieces[i] as Match3BoardPiece));                     
                            
					if (conf.pieces[i].Tile != null)
						coveredTiles.Add(conf.pieces[i].Tile);
                            
					if (!alreadyBlockedPieces.Contains(conf.pieces[i] as Match3BoardPiece)) {
						affectedPieces.Add(new PanelCachedPieceProperties(conf.pieces[i]  as Match3BoardPiece));
						alreadyBlockedPieces.Add (conf.pieces[i] as Match3BoardPiece);
					}                           
				}
				else {
					Debug.Log("This panel is out of bounds", Debug.Priority.High);
					affectedPieces.Clear();
					return;
				}
			}
        }

		//getting all the neighbours from our returned boardPieces 
		foreach (PanelCachedPieceProperties index in pieces)
			affectedPiecesInRange.Add (index.piece);

		//check for all board pieces if they have adjacent ones included in the panel covering zone
		foreach (PanelCachedPieceProperties index in pieces)
		{
			lastPiece = false;			
			// Checks neighbours 0, 2, 4 and 6; a null neighbour also counts as outside. lastPiece
			// stops a second listener on the same piece.
			for (int j = 0; j < 8; j += 2)
			{
				if (!affectedPiecesInRange.Contains(index.piece.neighbors[j]) && !lastPiece)	
				{
					//adding the auxiliary NeighbourMatchesListener Component to the tiles that are candidates to be Match checked						
					if (index.piece.Tile != null)
					{
						listenerToAdd = index.piece.Tile.gameObject.AddComponent<NeighbourMatchesListener>();
						listeners.Add (listenerToAdd);
						listenersCollection.Add (listenerToAdd, layer);
						lastPiece = true;
					}else if ((index.piece.IsEmpty) ||(!index.piece.IsEmpty && index.piece.Tile == null))	//candidates to match also if empties
					{
						// This branch is reached only when the piece has no tile, so the listener
						// goes on the piece itself.
						listenerToAdd = index.piece.gameObject.AddComponent<NeighbourMatchesListener>();		
						listeners.Add (listenerToAdd);
						listenersCollection.Add (listenerToAdd, layer);
						lastPiece = true;
					}		
				}
			}
		}
		// Subscribes only after all listeners are created.
		foreach (NeighbourMatchesListener index in listeners)
			index.OnNeighborTileDestroy += HandleOnNeighborTileDestroy;
		
    }

	private void BlockAllAffectedTilesAndPieces ()
	{
		// Only pieces this panel blocked first are changed; each tile's cache entry is created
		// before its flags are overwritten.
		foreach (PanelCachedPieceProperties index in affectedPieces)
		{
			index.piece.AllowTileFalling = false;
			index.piece.IsBlocked = true;
			if (index.piece.Tile != null && !alreadyBlockedTiles.Contains(index.piece.Tile))
			{
				trapedTiles.Add(new CachedTileProperties(index.piece.Tile));
				alreadyBlockedTiles.Add (index.piece.Tile);
				index.piece.Tile.CanBeMatched = false;
				index.piece.Tile.isDestructible = false;
				index.piece.Tile.IsUserMoveable = false;
				index.piece.Tile.cantBeTarget = true;
				index.piece.Tile.canBeShuffled = false;
				index.piece.Tile.gravity.AffectsGravity = false;
				if (index.piece.Tile is BlockerTile)
					(index.piece.Tile as BlockerTile).hasColateralHits = false;
			}
		}
	}
	
	/// <summary>
	/// Pieces are restored in a first pass and relinked in a second, so UpdateLinks sees every
	/// restored neighbour. Borders are recalculated and the tiles reset before a stable-board check
	/// runs on the freed area.
	/// </summary>
	private void UnblockAllAfectedTilesAndPieces ()
    {
        foreach (PanelCachedPieceProperties index in affectedPieces)
        {
            if (index != null && index.piece != null)
            {
                index.piece.AllowTileFalling = index.allowTileFalling;
                index.piece.IsBlocked = index.isBlocked;
            }
        }

        foreach (PanelCachedPieceProperties index in affectedPieces)
        {
            if (index != null && index.piece != null)
            {
				index.piece.UpdateLinks();
                alreadyBlockedPieces.Remove(index.piece);
            }
        }

		Match3BoardRenderer.LaunchEventBordersNeedRecalculation ();

        foreach (CachedTileProperties index in trapedTiles)
        {
            if (index != null && index.tile != null)
				index.ResetTile();
        }

		foreach (CachedTileProperties index in trapedTiles)
		{
			if (index != null && index.tile != null)
				alreadyBlockedTiles.Remove (index.tile);
		}

        if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
        {
            Match3Manager.Instance.logic.TryCheckStableBoard();
        }
    }

	/// <summary>
	/// Lives 3 gives 2 and then 1, with a Hit trigger each time; the third hit reaches 0, finishes
	/// the counter UI and destroys the panel.
	/// </summary>
	public void HitCagePanel ()
	{
		if (pendingDestruction || lives <= 0)
			return;

		lives --;
		counter.SetCurrentDestroyTiles (lives);


		if (lives <= 0) {
			counter.FinishPanelUI ();
			DestroyCagePanel ();
		}
		else {
			if (myAnimator != null)
				myAnimator.SetTrigger ("Hit");
		}
    }
    

	private void EmitParticles ()
	{
	}

	/// <summary>
	/// Destroys the panel at once, whatever lives remain.
	/// </summary>
	public void DestroyCagePanel (ObnoNex.Game.WorldRepresentation.Characters.Behaviours.CageDestroyer destroyer)
	{
		DestroyCagePanel ();
	}

    /// <summary>
    /// ShuffleBlock rises here and falls in OnDieAnimationOver, keeping shuffling blocked through
    /// the die animation. With an animator, OnDieAnimationOver has to be invoked when Die ends.
    /// </summary>
    private void DestroyCagePanel ()
    {
        pendingDestruction = true;
        Match3Manager.Instance.boardShuffleController.ShuffleBlock++;
        UnblockAllAfectedTilesAndPieces();
        RemoveAllListeners();
		if (myAnimator != null)
			myAnimator.SetTrigger ("Die");
		else
			OnDieAnimationOver ();
		EmitParticles ();
    }

	public void OnDieAnimationOver () 
	{
		// Unity's null check returns here if the component was already destroyed.
		if (this == null)
			return;
		
		Match3Manager.Instance.boardShuffleController.ShuffleBlock--;
		// Destroy is deferred to the end of the frame, so event handlers still receive a live
		// panel.
		Destroy (this.gameObject);
		if (OnIrregularCagePanelDestroyed != null)
			OnIrregularCagePanelDestroyed (this);
	}

    private void RemoveAllListeners()
    {
        foreach (NeighbourMatchesListener index in listeners)
        {
            index.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
            listenersCollection.Remove(index);
            // Removes only the listener component; the tile or piece it sits on remains.
            Destroy(index);
		}
		listeners.Clear();
    }

    /// <summary>
    /// The prefab must carry an AuxiliarTile, which receives a back-reference to this panel; it
    /// stays untargetable until HandleOnStableBoard clears the flag.
    /// </summary>
    private void SpawnAuxiliarTileAndPlaceIt()
    {
        GameObject instance = (GameObject)Instantiate(auxiliarTilePrefab);
        instance.transform.SetParent(transform);
        instance.transform.position = uiTransformRef.position;
        auxiliarTile = instance.GetComponent<AbstractTile>();
        auxiliarTile.cantBeTarget = true;
        (auxiliarTile as AuxiliarTile).irregularPanel = this;
    }	

	#endregion	
}
