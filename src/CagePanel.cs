/*
 * Blocks a rectangle of match-3 board pieces and their tiles until the cage has been hit a
 * configured number of times. InitComponent loads a renderer prefab, then its callback sizes the
 * graphic and collider, spawns an auxiliary tile, caches and blocks the covered pieces, attaches
 * NeighbourMatchesListener components to covered pieces that have a checked neighbour outside the
 * cage, and subscribes to board events. Hits come from qualifying matches reported by those
 * listeners, from destroy effects whose colliders touch the cage, and from destruction of the
 * auxiliary tile; each hit goes through HitCagePanel. At zero lives the cage restores the cached
 * flags, drops its listeners and plays a death animation, and OnDieAnimationOver destroys it. The
 * static lists are shared by every cage, so overlapping cages block a piece or tile only once and
 * can compare layers.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.AppManager;
using System.Collections;
using System;
using ObnoNex.blackBoard;

[RequireComponent(typeof(BoxCollider))]
public class CagePanel : MonoBehaviour
{
	/// <summary>
	/// Shared across all cages: a tile under overlapping cages is cached, blocked and later
	/// restored only by the first cage that claimed it.
	/// </summary>
	public static List<AbstractTile> alreadyBlockedTiles = new List<AbstractTile>();
	/// <summary>
	/// Shared claim list for pieces, used the same way: only the first cage to cover a piece caches
	/// and restores its flags.
	/// </summary>
	public static List<Match3BoardPiece> alreadyBlockedPieces = new List<Match3BoardPiece>();
	/// <summary>
	/// Shared registry of listeners and their layers; EvaluateIsValidListener is queried with this
	/// cage's layer before any hit is counted.
	/// </summary>
	public static ListenersCollection listenersCollection = new ListenersCollection();
	/// <summary>
	/// Tiles that may hit a cage without being part of a match of three. The entry is removed when
	/// it hits, and the list is cleared on every stable board.
	/// </summary>
	public static List<AbstractTile> tilesToCountOutOfMatch = new List<AbstractTile>();
	/// <summary>
	/// Filled in Awake and emptied in OnDestroy; CanEffectHitPanel scans it to find the highest
	/// layer covering a piece.
	/// </summary>
	public static List<CagePanel> allCagePanels = new List<CagePanel>();

	public UICounterPanelData uiCounterPanelData;
	public GameObject uiCounterPanelPrefab;
    public GameObject auxiliarTilePrefab;
	public ObnoNex.Game.Match3Engine.BoardElements.CagePanelRenderer cagePanelRenderer;
	public string rendererName;
	public string namePrefab;

	[HideInInspector]
	public List<AbstractTile> coveredTiles;
	[HideInInspector]
	public List<AbstractBoardPiece> coveredPieces;
	[HideInInspector]
	public AbstractTile auxiliarTile;
	
	private GameObject uiCounterPanelInstance;
	private UICounterPanel counter;
	/// <summary>
	/// Maps a collider instance ID to the DestroyEffect found in its parents. Null results are
	/// cached too, so GetComponentInParent runs once per collider.
	/// </summary>
	private Dictionary<int, DestroyEffect> collideEffects = new Dictionary<int, DestroyEffect>();
	/// <summary>
	/// Only the pieces this cage claimed first, together with their original flags, which are
	/// restored on death.
	/// </summary>
	private List<PanelCachedPieceProperties> affectedPieces;
	private List<NeighbourMatchesListener> listeners;
	private List<CachedTileProperties> trapedTiles;
	/// <summary>
	/// Tiles of matches already counted in the current cascade, so that one match hits at most
	/// once; cleared on stable board.
	/// </summary>
	private List<AbstractTile> matchedTiles;
	/// <summary>
	/// Subscribed effects and their owner tiles, kept as parallel lists: an entry is added to both
	/// and removed from both.
	/// </summary>
	private List<DestroyEffect> effects;
	private List<AbstractTile> effectsTileOwners;
	private BoxCollider panelCollider;
	private int lives;
	private int layer;
	private int sortingOrder;
    /// <summary>
    /// Set once death starts, so hits arriving during the animation or the destroyer hand-off are
    /// ignored.
    /// </summary>
    private bool pendingDestruction;
	private bool isInit;
	private bool isMagnetPriority;
	private bool isDead;

	public static Action<CagePanel> OnDie;
	public UICounterPanel	Counter			{ get { return counter; } } 
	public int				SortingOrder	{ get { return sortingOrder; } }
	public int				Layer			{ get { return layer; } }
	public bool				IsDead			{ get { return isDead; } }
	public bool				IsInit			{ get { return isInit; } }
	public int				HorizontalSize	{ get { return horizontalSize; } }
	public int				VerticalSize	{ get { return verticalSize; } }

	private int horizontalSize;
	private int verticalSize;

	const string BUNDLE_PREFIX = "tiles/{0}/{1}";

	/// <summary>
	/// Registers in allCagePanels as soon as the object exists. Until InitComponent finishes, the
	/// cage is visible to other cages with layer 0 and no covered pieces.
	/// </summary>
	private void Awake()
	{
		affectedPieces = new List<PanelCachedPieceProperties>();
		listeners = new List<NeighbourMatchesListener>();
		trapedTiles = new List<CachedTileProperties>();
		matchedTiles = new List<AbstractTile>();
		effects = new List<DestroyEffect>();
		effectsTileOwners = new List<AbstractTile>();
		panelCollider = GetComponent<BoxCollider>();
		coveredTiles = new List<AbstractTile>();
		coveredPieces = new List<AbstractBoardPiece>();
		CagePanel.allCagePanels.Add(this);
    }

	/// <summary>
	/// Static events hold delegates to their handlers, so the handlers are removed here; otherwise
	/// the events would keep calling into a destroyed cage.
	/// </summary>
	private void OnDestroy()
	{
		if(counter != null)
		{
			Destroy(counter.gameObject);
		}
		foreach (NeighbourMatchesListener listener in listeners)
		{
			if (listener != null)
			{
				listener.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
				CagePanel.listenersCollection.Remove(listener);
			}
		}
		CagePanel.allCagePanels.Remove(this);
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;    
	
		StopAllCoroutines();
	}

	/// <summary>
	/// The TryGetValue check comes first because Dictionary.Add throws on a key that is already
	/// present.
	/// </summary>
	private void OnTriggerEnter(Collider other)
	{
		if (!enabled)
		{
			return;
		}
		DestroyEffect effect = null;

		if (collideEffects.TryGetValue(other.GetInstanceID(), out effect))
		{
			EvaluateAndSubscribeToEffect(effect);
		}
		else{
			effect = other.GetComponentInParent<DestroyEffect>();
			collideEffects.Add(other.GetInstanceID(), effect);
			EvaluateAndSubscribeToEffect(effect);
		}
	}

	/// <summary>
	/// Passes isStay, which lifts the row, column or radius requirement, so an effect that is still
	/// overlapping subscribes once any listener's piece passes the layer check.
	/// </summary>
	private void OnTriggerStay(Collider other)
	{
		if (!enabled)
		{
			return;
		}
		DestroyEffect effect = null;

		if (collideEffects.TryGetValue(other.GetInstanceID(), out effect))
		{
			if (effect != null && !effects.Contains(effect))
			{
				EvaluateAndSubscribeToEffect(effect, true);
			}
		}
		else{
			effect = other.GetComponentInParent<DestroyEffect>();
			collideEffects.Add(other.GetInstanceID(), effect);
			EvaluateAndSubscribeToEffect(effect, true);
		}
	}

	/// <summary>
	/// Only SWDestroyEffect instances with canHitPanels count, and only the directional and bomb
	/// subtypes. An effect subscribes at most once and is skipped when it is redundant. Subscribing
	/// only registers HandleOnCollidedEffectFinished; the hit lands when the effect finishes.
	/// </summary>
	private void EvaluateAndSubscribeToEffect(DestroyEffect _effect, bool isStay = false)
	{
		if (_effect != null && _effect is SWDestroyEffect)
		{
			var swDestroyeffect = _effect as SWDestroyEffect;
			if (swDestroyeffect.canHitPanels && !effects.Contains(_effect) && !IsEffectRedundant(_effect))
			{
				if(_effect is SWDestroyEffect_Directional)
				{
					DirectionalDestroyTile directionalTile = null;
					directionalTile = (_effect as SWDestroyEffect_Directional).ownerTile as DirectionalDestroyTile;
					BoardCoord coordPiece;
					Direction dir = (_effect as SWDestroyEffect_Directional).dir;
					// When the owner tile has no board piece, nothing subscribes.
					if(directionalTile.BoardPiece != null)
					{
						coordPiece = directionalTile.BoardPiece.BoardPosition;
						AbstractTile tile = null;
						Match3BoardPiece piece = null;
						// Each listener sits either on a covered tile or directly on a covered
						// piece, so its piece is resolved by one of those two routes.
						foreach (NeighbourMatchesListener listener in listeners)
						{
							tile = listener.GetComponent<AbstractTile>();
							if (tile == null)
							{
								piece = listener.GetComponent<Match3BoardPiece>();
							}
							else
							{
								piece = tile.BoardPiece as Match3BoardPiece;
							}
							if ((tile != null && piece != null) || piece != null)
							{
								// A horizontal effect from row 4 reaches only listeners whose
								// pieces are in row 4; a vertical effect compares columns instead.
								if (!((dir == Direction.Horizontal && piece.BoardPosition.row == coordPiece.row) || (dir == Direction.Vertical && piece.BoardPosition.col == coordPiece.col)))
								{
									// On enter, a listener outside the line is skipped; on stay,
									// the line check is waived.
									if(!isStay)
									{
										continue;
									}
								}
								if(CanEffectHitPanel(piece))
								{
									_effect.OnEffectFinished += HandleOnCollidedEffectFinished;
									effects.Add(_effect);
									effectsTileOwners.Add(_effect.ownerTile);
									// Breaks after the first qualifying listener, so each effect
									// subscribes once whatever the number of listeners in reach.
									break;
								}
							}
						}
					}
				}
				else if(_effect is SWDestroyEffect_Bomb)
				{
					BombTile bombTile = null;
					bombTile = (_effect as SWDestroyEffect_Bomb).ownerTile as BombTile;
					BoardCoord coordPiece;
					int numNeighborLayers = (_effect as SWDestroyEffect_Bomb).numNeighborLayersToExplode; 
					if(bombTile.BoardPiece != null)
					{
						coordPiece = bombTile.BoardPiece.BoardPosition;
						AbstractTile tile = null;
						Match3BoardPiece piece = null;
						foreach (NeighbourMatchesListener listener in listeners)
						{
							tile = listener.GetComponent<AbstractTile>();
							if (tile == null)
							{
								piece = listener.GetComponent<Match3BoardPiece>();
							}
							else
							{
								piece = tile.BoardPiece as Match3BoardPiece;
							}
							if ((tile != null && piece != null) || piece != null)
							{
								// Chebyshev distance: with numNeighborLayers 1 and the bomb at
								// (3,3), pieces (2,2) to (4,4) qualify and (5,3) does not.
								bool evaluateCondition = Mathf.Abs(piece.BoardPosition.row - coordPiece.row) <= numNeighborLayers && Mathf.Abs(piece.BoardPosition.col - coordPiece.col) <= numNeighborLayers;
								if (!evaluateCondition)
								{
									if(!isStay)
									{
										continue;
									}
								}
								if(CanEffectHitPanel(piece))
								{
									_effect.OnEffectFinished += HandleOnCollidedEffectFinished;
									effects.Add(_effect);
									effectsTileOwners.Add(_effect.ownerTile);
									break;
								}
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns true when the new effect's owner, or the tile swapped with that owner, already owns
	/// a subscribed effect. This way the two effects of a swapped pair produce only one pending
	/// subscription.
	/// </summary>
	private bool IsEffectRedundant(DestroyEffect _effect)
	{
		foreach (var ownerTile in effectsTileOwners)
		{
			if(_effect.ownerTile.theOtherTileSwitched == ownerTile || _effect.ownerTile == ownerTile)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Finds the highest layer among all cages, this one included, whose coveredPieces holds the
	/// piece. Example: cages of layer 0 and layer 2 cover it, so only the layer-2 cage returns
	/// true. When no cage covers the piece the maximum stays -1, so the result is true.
	/// </summary>
	private bool CanEffectHitPanel(Match3BoardPiece piece)
	{
		// Check if there are higher panels above this panel in the same location
		int maxLayerAbovePanel = -1;
		foreach (CagePanel panel in CagePanel.allCagePanels)
		{
			foreach(Match3BoardPiece coveredPiece in panel.coveredPieces)
			{
				if(piece == coveredPiece && maxLayerAbovePanel < panel.layer)
				{
					maxLayerAbovePanel = panel.layer;
				}
			}
		}
		if(layer >= maxLayerAbovePanel)
		{
			return true;
		}
		return false;
	}

	private void HandleOnNeighborTileDestroy(NeighbourMatchesListener listener, Match3BoardPiece piece, AbstractTile tile)
	{
        // A destroyed tile from a match of three or more, not yet counted, hits once. All tiles of
        // that match are then recorded, so other listeners reporting the same match add nothing.
        if (tile != null && tile.IsMatched && tile.matchedWithTiles.Count >= 3 && !matchedTiles.Contains(tile) && listenersCollection.EvaluateIsValidListener(listener, this.layer))
        {
            matchedTiles.AddRange(tile.matchedWithTiles);
            HitCagePanel();
        }
		else if(tile != null && !matchedTiles.Contains(tile) && listenersCollection.EvaluateIsValidListener(listener, this.layer) && tilesToCountOutOfMatch.Contains(tile))
		{
			matchedTiles.AddRange(tile.matchedWithTiles);
            HitCagePanel();
			tilesToCountOutOfMatch.Remove(tile);
		}
	}

	/// <summary>
	/// Every cage clears the shared out-of-match list here, so an entry lives at most until the
	/// next stable board.
	/// </summary>
	private void HandleOnStableBoard()
	{
		matchedTiles.Clear();

		if(tilesToCountOutOfMatch.Count > 0)
		{
			tilesToCountOutOfMatch.Clear();
		}

        bool allListenersOfThisLayerAreValid = true;
        foreach (NeighbourMatchesListener listener in listeners)
        {
            if (!listenersCollection.EvaluateIsValidListener(listener, this.layer))
            {
                allListenersOfThisLayerAreValid = false;
                break;
            }
        }

        // The auxiliary tile becomes targetable again only while the cage is alive and every
        // listener of this cage is valid for its layer.
        if (allListenersOfThisLayerAreValid && !isDead)
        {
            auxiliarTile.cantBeTarget = false;
        }
    }

	/// <summary>
	/// One hit for each finished effect. Removing the owner from effectsTileOwners lets that tile,
	/// or its swap partner, subscribe a new effect later.
	/// </summary>
	private void HandleOnCollidedEffectFinished(DestroyEffect _effect)
	{
		HitCagePanel();
		_effect.OnEffectFinished -= HandleOnCollidedEffectFinished;
		effects.Remove(_effect);
		effectsTileOwners.Remove(_effect.ownerTile);
	}

	// Listener of Match3TurnDirector. Reintroduces the auxiliar tile on the top if it's the one that has been destroyed
	private void HandleOnAnyTileDestroyed (AbstractTile tile)
	{
		// The hit and the respawn are handed to the turn director as a callback instead of running
		// at once.
		if (tile == auxiliarTile)
		{
            Match3Manager.Instance.match3TurnDirector.LockDestroyTurn(this, Match3TurnDirector.TurnStates.Basic, 0, () => OnAnyTileDestroyed(tile));
        }
	}
	/// <summary>
	/// A new auxiliary tile appears only while lives remain, so the final hit leaves none.
	/// </summary>
	private void OnAnyTileDestroyed(AbstractTile tile)
	{
		HitCagePanel();
		if (lives > 0)
		{
			SpawnAuxiliarTileAndPlaceIt();
		}
	}

	public void ShowUICounter()
	{
		StartCoroutine(InstantiateUICounter());
	}

	/// <summary>
	/// Reuses the counter instance on repeated calls. The counter is initialised only after the
	/// game UI exists, with the current lives as both of its counts.
	/// </summary>
	protected IEnumerator InstantiateUICounter()
	{
		if(uiCounterPanelInstance == null)
		{
			uiCounterPanelInstance = GameObject.Instantiate(uiCounterPanelPrefab);
		}
		counter = uiCounterPanelInstance.GetComponentInChildren<UICounterPanel>(true);
		yield return new WaitUntil(delegate { return ObnoNex.Game.Match3Engine.GameFlow.SWGame.Instance.UI != null; });
		uiCounterPanelData.tilePair = new DestroyTilesPair(0, false, 0, lives, lives, null);
		counter.InitComponent(uiCounterPanelData);
		counter.transform.localScale = Vector3.one;
    }

	private void SetSortingOrder(int _sortingOrder)
	{
		sortingOrder = _sortingOrder;
		cagePanelRenderer.graphicTransform.GetComponent<MeshRenderer>().sortingOrder = sortingOrder;
	}

	/// <summary>
	/// The bundle path combines the lowercased current map and renderer name; the prefab name is
	/// namePrefab followed by the variant, so "Cage" with variant 2 gives "Cage2". When the
	/// resource is null the callback never runs, so the cage is never initialised and HitCagePanel
	/// only logs.
	/// </summary>
	private void LoadRenderer(string rendererName, int variant, Action callback)
	{
		string currentBundlePath = string.Format(BUNDLE_PREFIX, DordaTo.Instance.memoryCard.user.GetCurrentMap().ToLower(), rendererName.ToLower());
		string prefabName = namePrefab + variant;
		GameObject resource;
		bool isPrefabsExcluded = DordaTo.Instance.configuration.assetBundles.IsPrefabsExcluded(currentBundlePath);
		if (isPrefabsExcluded)
		{
			resource = Resources.Load<GameObject>(prefabName);
			if (resource != null)
			{
				UpdateRenderer(resource, callback);
			}
		}
		else if (BlackBoard.Instance.isRestart)
		{
			resource = RenneZoUtils.Instance.GetAssetFromBundleSync<GameObject>(currentBundlePath, prefabName);
			if (resource != null)
			{
				UpdateRenderer(resource, callback);
			}
		}
		else
		{
			RenneZoUtils.Instance.GetAssetFromBundleAsync<GameObject>(currentBundlePath, prefabName, delegate (GameObject go) { if (go != null) UpdateRenderer(go, callback); });
		}
	}

	/// <summary>
	/// The renderer is instantiated as a child at local origin, and the counter UI is pointed at
	/// its cornerCenter.
	/// </summary>
	private void UpdateRenderer(GameObject resource, Action callback)
	{
		cagePanelRenderer = Instantiate(resource, transform).GetComponent<ObnoNex.Game.Match3Engine.BoardElements.CagePanelRenderer>();
		cagePanelRenderer.transform.localPosition = Vector3.zero;
		uiCounterPanelData.panelUiTransform = cagePanelRenderer.cornerCenter;
		uiCounterPanelData.trasnformToFollow = cagePanelRenderer.cornerCenter;

		callback?.Invoke();
	}

	/// <summary>
	/// Everything after validation runs in the load callback, possibly frames later when loading is
	/// asynchronous. isInit is set last, so hits before then are dropped.
	/// </summary>
	public void InitComponent(CagePanelConfiguration conf)
	{
		// Protection in case the configuration of the cage takes it out of the board coordinates
		if(!Match3Manager.IsInstanceValid || Match3Manager.Instance.boardData[conf.originRow, conf.originColumn] == null)
		{
			Debug.Log("The cage panel can not be configured with this coords", Debug.Priority.High);
			return;
		}

        LoadRenderer(rendererName, conf.variant, ()=>
        {
            // Initial position
            Match3BoardPiece originPiece = Match3Manager.Instance.boardData[conf.originRow, conf.originColumn] as Match3BoardPiece;
            // Shifts half a tile left and up from the origin cell, which puts the transform at
            // that cell's upper-left corner.
            this.transform.position = new Vector3(originPiece.transform.position.x - Match3BoardRenderer.halfHorizTileDistance, originPiece.transform.position.y + Match3BoardRenderer.halfVertTileDistance, originPiece.transform.position.z);

            // Sets cage size depending on config
            horizontalSize = conf.horizontalSize;
            verticalSize = conf.verticalSize;
            // Divides the prefab's dimensions by three, then multiplies by the cell counts. A
            // prefab graphic 6 units wide with horizontalSize 4 becomes 8 wide.
            cagePanelRenderer.graphicTransform.dimensions = new Vector2((cagePanelRenderer.graphicTransform.dimensions.x / 3f) * conf.horizontalSize, (cagePanelRenderer.graphicTransform.dimensions.y / 3f) * conf.verticalSize);
            // Scales whatever the collider currently holds. A center of (0.5, -0.5) with sizes 3
            // and 2 becomes (1.5, -1.0).
            panelCollider.size = new Vector3(panelCollider.size.x * conf.horizontalSize, panelCollider.size.y * conf.verticalSize, panelCollider.size.z);
            panelCollider.center = new Vector3(panelCollider.center.x * conf.horizontalSize, panelCollider.center.y * conf.verticalSize, panelCollider.center.z);
            // Each marker sits at the world center plus half the collider size along the matching
            // axes.
            Vector3 center = cagePanelRenderer.graphicTransform.transform.position + panelCollider.center;
            cagePanelRenderer.cornerUpLeft.position = center + new Vector3(-panelCollider.size.x, panelCollider.size.y) * 0.5f;
            cagePanelRenderer.cornerUpRight.position = center + new Vector3(panelCollider.size.x, panelCollider.size.y) * 0.5f;
            cagePanelRenderer.cornerDownLeft.position = center + new Vector3(-panelCollider.size.x, -panelCollider.size.y) * 0.5f;
            cagePanelRenderer.cornerDownRight.position = center + new Vector3(panelCollider.size.x, -panelCollider.size.y) * 0.5f;
            cagePanelRenderer.cornerUp.position = center + new Vector3(0, panelCollider.size.y) * 0.5f;
            cagePanelRenderer.cornerDown.position = center + new Vector3(0, -panelCollider.size.y) * 0.5f;
            cagePanelRenderer.cornerLeft.position = center + new Vector3(-panelCollider.size.x, 0) * 0.5f;
            cagePanelRenderer.cornerRight.position = center + new Vector3(panelCollider.size.x, 0) * 0.5f;
            cagePanelRenderer.cornerCenter.position = center;

            // All cages have their vars initialized
            lives = conf.lives;
            layer = conf.layer;
            // Layer 0 gets 10 and layer 2 gets 30; DestroyCagePanel later raises this to (layer +
            // 1) * 100.
            SetSortingOrder((layer + 1) * 10);
            isMagnetPriority = conf.isMagnetPriority;
            // Spawned after the renderer exists, because the tile is placed on cornerCenter.
            SpawnAuxiliarTileAndPlaceIt();

            // 1) Run Once on initial config -> Inits the cache properties and blocks the pieces and tiles
            CollectAffectedBoardPieces(conf);
            BlockAllAffectedTilesAndPieces();

            //2) Suscribe to events
            Match3Logic.OnStableBoard += HandleOnStableBoard;
            Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
            isInit = true;
        });
	}

	/// <summary>
	/// Rows run from originRow for verticalSize rows, and columns from originColumn for
	/// horizontalSize columns. Origin (2,1) with horizontal 3 and vertical 2 covers rows 2 and 3
	/// and columns 1 to 3.
	/// </summary>
	private void CollectAffectedBoardPieces(CagePanelConfiguration conf)
	{
		BoardData boardData = null;
		bool neighbourMatchesLinked = false;
		List<Match3BoardPiece> piecesCoveredByPanel = new List<Match3BoardPiece>();
		List<PanelCachedPieceProperties> auxPieces = new List<PanelCachedPieceProperties>();
		NeighbourMatchesListener listener = null;
		if (Match3Manager.IsInstanceValid)
		{
			boardData = Match3Manager.Instance.boardData;
		}
		// Collect the affected pieces
		for (int i = conf.originRow; i < conf.originRow + conf.verticalSize; i++)
		{
			for (int j = conf.originColumn; j < conf.originColumn + conf.horizontalSize; j++)
			{
				// A null cell ends collection. affectedPieces is emptied, so nothing is blocked,
				// and no listeners are attached.
				if(boardData[i,j] != null)
				{
					coveredPieces.Add(boardData[i,j]);
					auxPieces.Add(new PanelCachedPieceProperties(boardData[i,j] as Match3BoardPiece));
					if(boardData[i,j].Tile != null)
					{
						coveredTiles.Add(boardData[i,j].Tile);
					}
					// The first cage to claim a piece caches its flags; later overlapping cages
					// skip it.
					if(!alreadyBlockedPieces.Contains(boardData[i,j] as Match3BoardPiece))
					{
						affectedPieces.Add(new PanelCachedPieceProperties(boardData[i,j] as Match3BoardPiece));
						alreadyBlockedPieces.Add(boardData[i,j] as Match3BoardPiece);
					}
				}
				else{
					Debug.Log("This panel is out of bounds", Debug.Priority.High);
					this.affectedPieces.Clear();
					return;
				}
			}
		}


		foreach (var p in auxPieces)
		{
			piecesCoveredByPanel.Add(p.piece);
		}

		// Only 1 listener for each neighbour set
		foreach (var p in auxPieces)
		{
			// Checks neighbour slots 0, 2, 4 and 6. A covered piece with any of those outside the
			// cage gets exactly one listener, on its tile when it has one and otherwise on the
			// piece itself.
			neighbourMatchesLinked = false;
			for (int i = 0; i < 8; i += 2)
			{
				if(!piecesCoveredByPanel.Contains(p.piece.neighbors[i]) && !neighbourMatchesLinked)
				{
					if (p.piece.Tile != null)
					{
						listener = p.piece.Tile.gameObject.AddComponent<NeighbourMatchesListener>();
						listeners.Add(listener);
						CagePanel.listenersCollection.Add(listener,layer);
						neighbourMatchesLinked = true;
					}
					else if (p.piece.IsEmpty || ((!p.piece.IsEmpty && p.piece.Tile == null)))
					{
						listener = p.piece.gameObject.AddComponent<NeighbourMatchesListener>();
						listeners.Add(listener);
						CagePanel.listenersCollection.Add(listener,layer);
						neighbourMatchesLinked = true;
					}
				}
			}
		}

		// Subscribed only after every listener exists, all to the same handler.
		foreach (NeighbourMatchesListener l in listeners)
		{
			l.OnNeighborTileDestroy += HandleOnNeighborTileDestroy;
		}
	}

	private void BlockAllAffectedTilesAndPieces()
	{
		// Only pieces this cage claimed are blocked. A tile is blocked only if no cage has blocked
		// it yet, and its snapshot is taken before its flags change.
		foreach (PanelCachedPieceProperties p in affectedPieces)
		{
			p.piece.AllowTileFalling = false;
			p.piece.IsBlocked = true;

			if (p.piece.Tile != null && !alreadyBlockedTiles.Contains(p.piece.Tile))
			{
				trapedTiles.Add(new CachedTileProperties(p.piece.Tile));
				alreadyBlockedTiles.Add(p.piece.Tile);
				p.piece.Tile.CanBeMatched = false;
				p.piece.Tile.isDestructible = false;
				p.piece.Tile.IsUserMoveable = false;
				p.piece.Tile.cantBeTarget = true;
				p.piece.Tile.canBeShuffled = false;

				p.piece.Tile.gravity.AffectsGravity = false;
				if (p.piece.Tile is BlockerTile)
				{
					(p.piece.Tile as BlockerTile).hasColateralHits = false;
				}
			}
		}
	}

	/// <summary>
	/// Restores every piece's flags before any UpdateLinks call, so links are rebuilt only once all
	/// pieces have their original state. Tiles are then reset and released, and a stable-board
	/// check is requested.
	/// </summary>
	private void UnblockAllAfectedTilesAndPieces()
	{
		// A negative check has been added just in case there are pieces that have been moved out of this panel
		foreach (PanelCachedPieceProperties p in affectedPieces)
		{
			if(p != null && p.piece != null)
			{
				p.piece.AllowTileFalling = p.allowTileFalling;
				p.piece.IsBlocked = p.isBlocked;
			}
		}
		foreach (PanelCachedPieceProperties p in affectedPieces)
		{
			if(p != null && p.piece != null)
			{
				p.piece.UpdateLinks();
				alreadyBlockedPieces.Remove(p.piece);
			}
		}

		Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
		foreach (CachedTileProperties t in trapedTiles)
		{
			if(t != null && t.tile != null)
			{
				t.ResetTile();
			}
		}
		foreach (CachedTileProperties t in trapedTiles)
		{
			if(t != null && t.tile != null)
			{
				alreadyBlockedTiles.Remove(t.tile);
			}
		}
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.logic != null)
		{
			Match3Manager.Instance.logic.TryCheckStableBoard();
		}
    }

	/// <summary>
	/// Ignored before init, during destruction, or at zero lives. Example: with 2 lives a hit
	/// leaves 1 and plays Hit. The next hit leaves 0, marks the cage dead and makes the auxiliary
	/// tile untargetable.
	/// </summary>
	public void HitCagePanel()
	{
		if (!isInit)
		{
			Debug.LogWarning("[CagePanel] HIT CAGE CANCELED FOR LAYER " + this.Layer);
			return;
		}
		if (pendingDestruction || lives <= 0) return;
		lives--;
		if (counter == null)
		{
			Debug.LogWarning("[CagePanel] Counter UI is null. layer: " + this.Layer);
		}
		else
		{
			counter.SetCurrentDestroyTiles(lives);
		}
		if (lives <= 0)
		{
			this.isDead = true;
            auxiliarTile.cantBeTarget = true;
            // With a destroyer available, the cage plays Hit and is handed over; DestroyCagePanel
            // is not called in that branch.
            ObnoNex.Game.WorldRepresentation.Characters.Behaviours.CageDestroyer die = RenneZoUtils.Instance.GetAvailableCageDestroyer();
			if (die == null)
			{
				DestroyCagePanel();
			}
			else
			{
				cagePanelRenderer.myAnimator.SetTrigger("Hit");
				pendingDestruction = true;
				die.DoDestroy(this);
			}

			if (counter != null)
			{
				counter.FinishPanelUI();
			}
		}
		else
		{
			cagePanelRenderer.myAnimator.SetTrigger("Hit");
		}
    }

	public int GetLivesLeft()
	{
		return lives;
	}

	private void EmitParticles()
	{
		cagePanelRenderer.cornerDownLeft.SetParent(transform);
		cagePanelRenderer.cornerDownRight.SetParent(transform);
		cagePanelRenderer.cornerUpLeft.SetParent(transform);
		cagePanelRenderer.cornerUpRight.SetParent(transform);
		cagePanelRenderer.particleDownLeft.Play(true);
		cagePanelRenderer.particleDownRight.Play(true);
		cagePanelRenderer.particleUpLeft.Play(true);
		cagePanelRenderer.particleUpRight.Play(true);
	}

	/// <summary>
	/// Increments ShuffleBlock, which OnDieAnimationOver decrements, so the count stays raised for
	/// the whole death animation.
	/// </summary>
	public void DestroyCagePanel()
	{
		pendingDestruction = true;
		Match3Manager.Instance.boardShuffleController.ShuffleBlock++;
		UnblockAllAfectedTilesAndPieces();
		RemoveAllListeners();
		cagePanelRenderer.myAnimator.SetTrigger("Die");
		EmitParticles();
		SetSortingOrder((layer + 1) * 100);
		// Dies on animator callback
	}

	/// <summary>
	/// The check uses Unity's destroyed-object test: a repeated call skips the decrement and
	/// Destroy, but OnDie still fires each time.
	/// </summary>
	public void OnDieAnimationOver()
	{
		if(this != null)
		{
			Match3Manager.Instance.boardShuffleController.ShuffleBlock--;
			Destroy(gameObject);
		}
		OnDie?.Invoke(this);
	}


	/// <summary>
	/// Destroys the listener components and clears the list, so OnDestroy later finds nothing left
	/// to unsubscribe.
	/// </summary>
	private void RemoveAllListeners()
	{
		foreach (var l in listeners)
		{
			l.OnNeighborTileDestroy -= HandleOnNeighborTileDestroy;
			listenersCollection.Remove(l);
			Destroy(l);
		}
		listeners.Clear();
	}

	/// <summary>
	/// Creates a new auxiliary tile each time, parented to the cage and centred on cornerCenter.
	/// The casts require the prefab to carry AuxiliarTile; the magnet component is added only for
	/// magnet-priority cages.
	/// </summary>
	private void SpawnAuxiliarTileAndPlaceIt()
	{
		GameObject auxiliarTileGO = Instantiate(auxiliarTilePrefab);
		auxiliarTileGO.transform.SetParent(transform);
		auxiliarTileGO.transform.position = cagePanelRenderer.cornerCenter.transform.position;
		auxiliarTile = auxiliarTileGO.GetComponent<AbstractTile>();
		auxiliarTile.cantBeTarget = false;
		(auxiliarTile as AuxiliarTile).panel = this;
		if(isMagnetPriority)
		{
			(auxiliarTile as AuxiliarTile).gameObject.AddComponent<ManualTargetForMagnet>();
		}
	}

	public int GetPanelLayer()
	{
		return layer;
	}

	/// <summary>
	/// Returns false when the top panel's upper-left corner is more than half a tile to the right
	/// of the bottom one's, its upper-right corner more than half a tile to the left, its top edge
	/// lower or its bottom edge higher. Otherwise the top reaches the bottom's edges within that
	/// tolerance. Any exception is logged and counts as covered.
	/// </summary>
	public static bool IsPanelCoveredByPanel(CagePanel bottomPanel, CagePanel topPanel)
	{
        try
        {
            if ((Vector3.Distance(bottomPanel.cagePanelRenderer.cornerUpLeft.position, topPanel.cagePanelRenderer.cornerUpLeft.position) > Match3BoardRenderer.halfHorizTileDistance && topPanel.cagePanelRenderer.cornerUpLeft.position.x > bottomPanel.cagePanelRenderer.cornerUpLeft.position.x)
                  || (Vector3.Distance(bottomPanel.cagePanelRenderer.cornerUpRight.position, topPanel.cagePanelRenderer.cornerUpRight.position) > Match3BoardRenderer.halfHorizTileDistance && topPanel.cagePanelRenderer.cornerUpRight.position.x < bottomPanel.cagePanelRenderer.cornerUpRight.position.x)
                  || (Vector3.Distance(bottomPanel.cagePanelRenderer.cornerUpLeft.position, topPanel.cagePanelRenderer.cornerUpLeft.position) > Match3BoardRenderer.halfVertTileDistance && topPanel.cagePanelRenderer.cornerUpLeft.position.y < bottomPanel.cagePanelRenderer.cornerUpLeft.position.y)
                  || (Vector3.Distance(bottomPanel.cagePanelRenderer.cornerDownLeft.position, topPanel.cagePanelRenderer.cornerDownLeft.position) > Match3BoardRenderer.halfVertTileDistance && topPanel.cagePanelRenderer.cornerDownLeft.position.y > bottomPanel.cagePanelRenderer.cornerDownLeft.position.y))
            {
                return false;
            }
            return true;
        }
        catch(Exception e)
        {
            Debug.LogError("Failed to check if IsPanelCoveredByPanel " + e);
            return true;
        }
    }
}

/// <summary>
/// Snapshot of a piece's falling and blocked flags, taken at construction and written back when the
/// cage unblocks.
/// </summary>
public class PanelCachedPieceProperties
{
	public Match3BoardPiece piece;
	public bool allowTileFalling;
	public bool isBlocked;

	public PanelCachedPieceProperties(Match3BoardPiece _piece)
	{
		piece = _piece;
		allowTileFalling = piece.AllowTileFalling; 
		isBlocked = piece.IsBlocked; 
	}
}
