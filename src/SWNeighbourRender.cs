/*
 * Base for tile renderers that redraw themselves from neighbouring board pieces. Start locates the
 * owner tile and polls each frame until it sits on a board piece. It then caches that piece's
 * BoardPieceRenderer, subscribes to its update event and takes the tile type to compare neighbours
 * against. Static tile-created and tile-destroyed events for that type also trigger redraws;
 * subclasses supply UpdateRenderer and may narrow IsSameOwner.
 */
using System.Collections;

public abstract class SWNeighbourRender : TileSpriteRenderer
{
    protected enum PieceSlot
    {
        TOPLEFT,
        TOPRIGHT,
        BOTTOMLEFT,
        BOTTOMRIGHT
    }

    protected BoardPieceRenderer myBoardPieceRenderer;

    [TileType]
    protected int tileType;

    #region Abstract Methods
    public abstract void UpdateRenderer();
	#endregion

	protected override void Awake()
    {
        base.Awake();
        // Static events hold this instance; they are released when the owning tile or this
        // renderer is destroyed.
        Match3TurnDirector.OnTileCreated += Match3TurnDirector_OnTileCreated;
        Match3TurnDirector.OnAnyTileDestroyed += Match3TurnDirector_OnAnyTileDestroyed;
    }

    void OnDestroy()
    {
        Match3TurnDirector.OnTileCreated -= Match3TurnDirector_OnTileCreated;
        Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;

        if (myBoardPieceRenderer != null)
        {
            myBoardPieceRenderer.OnBoardPieceRendererUpdated -= HandleOnBoardPieceRendererUpdated;
        }
    }

    private void Match3TurnDirector_OnAnyTileDestroyed(AbstractTile tile)
    {
        // When the owner tile itself is destroyed, only the static subscriptions are dropped; no
        // redraw follows.
        if (tile == ownerTile)
        {
            Match3TurnDirector.OnTileCreated -= Match3TurnDirector_OnTileCreated;
            Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;
        }
        else if (tile.GetTileType() == tileType)
        {
            UpdateRenderer();
        }
    }

    private void HandleOnShowBoard(float arg1, float arg2)
    {
        UpdateRendererNextFrame();
    }

    #region Init
    public override void Init(params object[] initParameters)
    {
       
    }
    
    protected override void Start()
    {
        base.Start();
        ownerTile = GetComponentInParent<AbstractTile>();

        StartCoroutine(GetMyBoardPiece());
    }

    IEnumerator GetMyBoardPiece()
    {
        while (ownerTile.BoardPiece == null)
        {
            yield return null;
        }
        // The background renderer must be a BoardPieceRenderer, because the next line subscribes
        // on it.
        myBoardPieceRenderer = ((Match3BoardPiece)ownerTile.BoardPiece).PieceBackgroundRenderer as BoardPieceRenderer;

        myBoardPieceRenderer.OnBoardPieceRendererUpdated += HandleOnBoardPieceRendererUpdated;

        tileType = myBoardPieceRenderer.BoardPiece.Tile.tileType;
    }

    void HandleOnBoardPieceRendererUpdated()
    {
        UpdateRenderer();
    }

    #endregion

    private void Neigh_OnNeighborTileDestroy(NeighbourMatchesListener arg1, Match3BoardPiece arg2, AbstractTile arg3)
    {
        UpdateRendererNextFrame();
    }

    private void Match3TurnDirector_OnTileCreated(AbstractTile obj)
    {
        // Unity's overloaded equality makes this false once the component is destroyed, so a
        // handler still attached to the static event does nothing.
        if (this != null && obj.tileType == tileType)
        {
            UpdateRenderer();
        }
    }

    protected void UpdateRendererNextFrame(int frames = 1)
    {
        if (this != null)
            this.StartCoroutine(UpdateRendererAsync(frames));
    }

    /// <summary>
    /// With frames 1 it yields once and redraws on the next frame; with 0 or less it redraws at
    /// once.
    /// </summary>
    protected IEnumerator UpdateRendererAsync(int frames)
    {
        while (frames > 0)
        {
            yield return null;
            frames -= 1;
        }

        UpdateRenderer();
    }

    protected virtual bool IsSameOwner(BoardPieceRenderer.LinkSense linkSense)
    {
        Match3BoardPiece neigbours = myBoardPieceRenderer.NearPieces[(int)linkSense];

        // Links to any neighbour that holds a tile, whatever its type; a null entry for that
        // position counts as unlinked.
        return neigbours != null && neigbours.Tile != null;
    }
}
