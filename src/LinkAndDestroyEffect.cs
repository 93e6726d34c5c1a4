/*
 * Runs a drag-to-link power-up: once launched on a tile it takes over board input, lets the player
 * drag a chain of adjacent tiles or blank pieces, and then either destroys that chain or cancels
 * it. InitAndLaunchEffect subscribes to finger and board events and disables tile switching. The
 * first finger down starts LogicChain, which waits in TileAdderWhileDragging until the finger
 * lifts. The selection lives in index-aligned lists, and links are reused from a pool of
 * transforms. A valid chain is vibrated, swept by a destructor graphic, broken one piece at a time
 * and then destroyed, and each path through LogicChain ends in FinishEffect, which restores input
 * before the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;

public class LinkAndDestroyEffect : SWDestroyEffect
{
    #region Events

    /// <summary>
    /// Raised from Awake before base.Awake runs, so listeners see the instance before it is
    /// launched.
    /// </summary>
    public static event Action<LinkAndDestroyEffect> OnLinkAndDestroyEffectCreated;
    public static event Action<LinkAndDestroyEffect> OnLaunchedDestructionAnimation;

    public event Action<Match3BoardPiece> OnNewPieceSelected;
    /// <summary>
    /// Raised by FinishEffect; the argument is true only when a selection passed
    /// EvaluateIsValidSelectionToLaunch and went through destruction.
    /// </summary>
    public event Action<bool> OnFinishLinkAndDestroy;

    #endregion

    #region Parameters

    /// <summary>
    /// Inclusive bounds on the chain length, counting blank pieces as well as tiles;
    /// maxSelectedTiles also stops the chain from growing while dragging.
    /// </summary>
    public int minSelectedTiles = 3;
    public int maxSelectedTiles = 5;

    /// <summary>
    /// Pause after each piece is broken in MarkAllAffectedTiles; LaunchDestructorAnimation
    /// multiplies it by the chain length so the destructor path lasts as long as the breaks.
    /// </summary>
    public float delayBetweenDestructions = 0.25f;
    public string linkSoundAudioEvent = "Board_Powerup_Effect_BB8LighterTile";

    /// <summary>
    /// Seconds FadeOutLinkCoroutine takes to bring a link's alpha to zero.
    /// </summary>
    public float linkFadeOutDuration = 0.35f;

    [Space(5)]
    public float selectScaleModifier = 1.25f;
    public float selectScaleDuration = 0.25f;

    [Space(5)]
    public float vibrateTime = 0.02f;
    public float shakeAmmount = 0.07f;

    /// <summary>
    /// Maximum ray length used by GetInputComponent.
    /// </summary>
    private float raycastDistance = 4096f;

    #endregion

    #region Prefabs

    public GameObject selectedGraphicPrefab;
    public GameObject destructorGraphicPrefab;
    public string destructorSoundAudioEvent;

    #endregion

    #region Pools

    /// <summary>
    /// Cloned into linksPool when every pooled link is already in use.
    /// </summary>
    public GameObject linkGameObject;
    public Transform linksPool;

    #endregion

    #region Animation curves

    public AnimationCurve selectScaleAnimationCurve;

    #endregion

    #region Spawned instances

    /// <summary>
    /// Set by finger down and cleared by finger up; TileAdderWhileDragging keeps looping while it
    /// is true.
    /// </summary>
    private bool isDragging;

    /// <summary>
    /// piecesSelected, tilesSelected and the local lists in TileAdderWhileDragging stay
    /// index-aligned: a blank piece has a null tile entry, and trimming removes from the end of all
    /// of them together.
    /// </summary>
    private List<Match3BoardPiece> piecesSelected;
    /// <summary>
    /// Set by FinishEffect so OnDestroy does not finish a second time and MarkDelayedAffectedTiles
    /// stops polling.
    /// </summary>
    private bool isFinished;

    /// <summary>
    /// Links currently shown, in the order they were added, so the last one joins the two most
    /// recently selected entries.
    /// </summary>
    private List<Transform> linksInScene;
    /// <summary>
    /// Scale tween and pre-selection scale of each selected tile, used by ResetTilesScales to
    /// restore it.
    /// </summary>
    private List<TileTweenAndScale> tilesTweensAndScales;
    private List<Sequence> vibrateSequences;
    private GameObject firstSelectedGraphic;

    /// <summary>
    /// Set by ForceFingerDown; while set, its collider stands in for the raycast hit until that
    /// tile is added.
    /// </summary>
    private AbstractTile forcedTile;
    private List<AbstractTile> tilesSelected;

    #endregion

    #region Others variables

    public bool canLinkThroughBlanks = true;
    [TileType]
    public List<int> specificTileType;

    [HideInInspector]
    public bool isTutorial = false;

    /// <summary>
    /// Far-off position where links removed from the chain are parked.
    /// </summary>
    private static Vector3 MORDOR = new Vector3(1000f, 1000f, 1000f);

    #endregion

    /// <summary>
    /// Lists are created here, before InitAndLaunchEffect, because OnDestroy and the event handlers
    /// read them.
    /// </summary>
    protected override void Awake()
    {
        this.isDragging = false;

        this.piecesSelected = new List<Match3BoardPiece>();
        this.isFinished = false;

        this.linksInScene = new List<Transform>();
        this.tilesTweensAndScales = new List<TileTweenAndScale>();
        this.vibrateSequences = new List<Sequence>();
        this.firstSelectedGraphic = null;

        if (OnLinkAndDestroyEffectCreated != null)
        {
            OnLinkAndDestroyEffectCreated(this);
        }

        base.Awake();
    }

    /// <summary>
    /// If the object goes away before a normal finish, FinishEffect still restores tile switch
    /// input and raises OnFinishLinkAndDestroy with false.
    /// </summary>
    protected override void OnDestroy()
    {
        if (this.isFinished == false)
        {
            this.FinishEffect(false);
        }

        // Each subscription made in InitAndLaunchEffect is undone here; BradeVan may already be
        // gone during teardown, hence the validity check.
        AbstractTile.OnBoardPieceWillChange -= AbstractTile_OnBoardPieceWillChange;

        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerDown -= HandleOnFingerDown;
            BradeVan.Instance.FingerUp -= HandleOnFingerUp;
        }

        Match3Logic.OnTryToWinGame -= this.HandleOnTryToWinGame;

        this.StopAllCoroutines();

        base.OnDestroy();
    }

    #region Base methods

    /// <summary>
    /// Selects nothing itself: it hands input to this effect, disabling tile switching keyed on
    /// this instance until FinishEffect re-enables it, and waits for a finger down.
    /// </summary>
    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;

        AbstractTile.OnBoardPieceWillChange += AbstractTile_OnBoardPieceWillChange;

        if (Match3Manager.IsInstanceValid)
        {
            Match3Manager.Instance.tileSwitchInput.DisableInput(this);
        }

        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerDown += HandleOnFingerDown;
            BradeVan.Instance.FingerUp += HandleOnFingerUp;
        }

        Match3Logic.OnTryToWinGame += this.HandleOnTryToWinGame;
    }

    #endregion

    /// <summary>
    /// Aborts the whole effect when a selected tile, other than a blocker, is about to change board
    /// piece; coroutines are stopped first so LogicChain cannot resume on a stale selection.
    /// </summary>
    private void AbstractTile_OnBoardPieceWillChange(AbstractTile sender)
    {
        if (this.tilesSelected != null && this.tilesSelected.Contains(sender) && (sender is BlockerTile) == false)
        {
            this.isDragging = false;

            this.StopAllCoroutines();

            this.DeselectAll();
            this.CancelDestroyEffect();

            this.FinishEffect(false);

            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Starts a drag as if the finger went down, with fromTile treated as touched on each frame
    /// until it joins the selection.
    /// </summary>
    public void ForceFingerDown(AbstractTile fromTile)
    {
        this.forcedTile = fromTile;
        this.HandleOnFingerDown(null);
    }

    private void HandleOnFingerDown(InputFingerEventArgs obj)
    {
        this.isDragging = true;

        this.StartCoroutine(this.LogicChain());

        // One chain runs per touch; LogicChain subscribes again if the drag selected nothing.
        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerDown -= HandleOnFingerDown;
        }
    }

    /// <summary>
    /// Ending the drag lets TileAdderWhileDragging return so LogicChain can evaluate the chain.
    /// </summary>
    private void HandleOnFingerUp(InputFingerEventArgs obj)
    {
        this.isDragging = false;
    }

    private void HandleOnTryToWinGame()
    {
        this.StopAllCoroutines();

        // Vibration starts only after MarkAllAffectedTiles has turned gravity off for the selected
        // tiles, so gravity is turned back on before the effect is torn down.
        if (this.vibrateSequences.Count > 0)
        {
            foreach (Match3BoardPiece boardPiece in this.piecesSelected)
            {
                if (boardPiece != null && boardPiece.Tile != null)
                {
                    boardPiece.Tile.gravity.AffectsGravity = true;
                }
            }
        }

        this.StopVibrationForSurvivorTiles();

        // tilesSelected is created only when a drag starts, so it can still be null here.
        if (this.tilesSelected != null)
        {
            this.LockUnlokSelectedBoardPiece(true);
        }

        this.DeselectAll();
        this.CancelDestroyEffect();

        this.FinishEffect(false);

        Destroy(this.gameObject);
    }

    #region Logic chain

    /// <summary>
    /// The steps after the drag run in a set order: glows and links are cleared before the
    /// destructor sweep, MarkAllAffectedTiles is awaited so the staggered breaks end before tiles
    /// are destroyed, and falling stays locked on the selected pieces until vibration and scales
    /// are reset.
    /// </summary>
    IEnumerator LogicChain()
    {
        yield return this.StartCoroutine(this.TileAdderWhileDragging());

        // A drag that selected nothing leaves the effect alive and listening for another finger
        // down.
        if (this.piecesSelected.Count == 0)
        {
            BradeVan.Instance.FingerDown += HandleOnFingerDown;
            yield break;
        }

        this.EndDestroyEffectManualPart();

        var isCorrect = this.EvaluateIsValidSelectionToLaunch();

        if (isCorrect)
        {

            // Stops tiles falling into the selected pieces while they are being broken and
            // destroyed.
            this.LockUnlokSelectedBoardPiece(false);

            if (this.isTutorial)
            {
                this.ChangeTutorialLinksToNormalLinks();
            }

            this.DeselectAll();
            this.VibrateAllSelectedTiles(this.piecesSelected);
            this.DisableOnBreakScalePunchForSelectedTiles(this.piecesSelected);

            this.LaunchDestructorAnimation();

            yield return this.StartCoroutine(this.MarkAllAffectedTiles());
            // Not awaited, so it runs alongside the remaining steps.
            this.StartCoroutine(this.MarkDelayedAffectedTiles());

            this.DestroyAllAffectedTilesAndBlankPieces();

            this.StopVibrationForSurvivorTiles();
            this.ResetTilesScales();

            this.LockUnlokSelectedBoardPiece(true);
        }
        else
        {
            // The chain was too short or too long: selection visuals are undone and nothing is
            // destroyed.
            this.ResetTilesScales();
            this.DeselectAll();
            this.CancelDestroyEffect();
        }

        // Both paths finish and destroy this object, so a launched effect is used once.
        this.FinishEffect(isCorrect);
        Destroy(this.gameObject);
    }

    /// <summary>
    /// false locks pieces so tiles cannot fall in and true unlocks them; both the tiles' own pieces
    /// and the selected pieces are set, which also covers blank pieces that hold no tile.
    /// </summary>
    protected void LockUnlokSelectedBoardPiece(bool allowTileFalling)
    {
        foreach (AbstractTile tile in this.tilesSelected)
        {
            if (tile != null && tile.BoardPiece != null)
            {
                (tile.BoardPiece as Match3BoardPiece).AllowTileFalling = allowTileFalling;
            }
        }

        foreach (Match3BoardPiece boardPiece in this.piecesSelected)
        {
            if (boardPiece != null)
            {
                boardPiece.AllowTileFalling = allowTileFalling;
            }
        }
    }

    /// <summary>
    /// Each frame it resolves what is under the finger to a tile or a blank piece, then either
    /// trims the chain back when an already-selected entry is revisited or appends a new adjacent
    /// entry. For example, with A, B, C, D selected, dragging back onto B (index 1) removes D and
    /// then C, tweening their scales back and hiding their links.
    /// </summary>
    IEnumerator TileAdderWhileDragging()
    {
        Component raisedObject = null;
        Match3BoardPiece tilePieceDragged = null;
        AbstractTile tileDragged = null;
        Match3BoardPiece blankPieceDragged = null;

        bool isFirstIteration = true;

        this.tilesSelected = new List<AbstractTile>();
        // originalScales holds Vector3.zero and blankPiecesSelected holds null for entries of the
        // other kind, keeping both aligned with tilesSelected.
        var originalScales = new List<Vector3>();
        var blankPiecesSelected = new List<Match3BoardPiece>();

        // Scale tweens still running, so a tile that is reselected or deselected mid-tween can
        // have its earlier tween completed or killed.
        var tweens = new List<Tweener>();

        while (this.isDragging)
        {
            if (this.forcedTile != null)
            {
                raisedObject = this.forcedTile.gameObject.GetComponent<Collider>();
            }
            else
            {
                raisedObject = this.GetInputComponent(Match3Manager.Instance.gameCamera, Input.mousePosition);
            }

            // Cleared each frame so a miss selects nothing on that frame.
            tilePieceDragged = null;
            tileDragged = null;
            blankPieceDragged = null;

            if (raisedObject != null)
            {
                tileDragged = raisedObject.GetComponent<AbstractTile>();

                if (tileDragged == null)
                {
                    blankPieceDragged = raisedObject.GetComponent<Match3BoardPiece>();

                    if (blankPieceDragged != null)
                    {
                        // A piece that holds a tile or is IsEmpty does not count as a blank.
                        if (blankPieceDragged.Tile != null || blankPieceDragged.IsEmpty == true)
                        {
                            blankPieceDragged = null;
                        }
                    }
                }

                // An invalid tile leaves blankPieceDragged null, so neither branch runs and the
                // frame changes nothing.
                if (tileDragged != null && this.IsValidTile(tileDragged))
                {
                    if (tileDragged.BoardPiece != null)
                    {
                        tilePieceDragged = tileDragged.BoardPiece as Match3BoardPiece;
                    }

                    // Revisiting a selected tile trims everything after it; revisiting the last
                    // tile removes nothing.
                    if (this.tilesSelected.Contains(tileDragged) && tilePieceDragged != null)
                    {
                        var selectedTileIndex = this.tilesSelected.IndexOf(tileDragged);

                        for (int i = this.tilesSelected.Count - 1; i > selectedTileIndex; --i)
                        {
                            if (this.tilesSelected[i] != null)
                            {
                                for (int tweenIndex = 0; tweenIndex < tweens.Count; tweenIndex++)
                                {
                                    if (tweens[tweenIndex].target == this.tilesSelected[i].tileModelTransform)
                                    {
                                        // Killing leaves the tile at its current scale; the tween
                                        // below then returns it to the scale recorded when it was
                                        // selected.
                                        tweens[tweenIndex].Kill();
                                        tweens.RemoveAt(tweenIndex);

                                        break;
                                    }
                                }

                                Tweener t = this.tilesSelected[i].tileModelTransform.DOScale(originalScales[i], this.selectScaleDuration).SetEase(this.selectScaleAnimationCurve);
                                tweens.Add(t);

                                for (int j = this.tilesTweensAndScales.Count - 1; j >= 0; --j)
                                {
                                    if (this.tilesSelected[i] == this.tilesTweensAndScales[j].tile)
                                    {
                                        this.tilesTweensAndScales.RemoveAt(j);
                                    }
                                }
                            }

                            this.RemoveTileSelection(this.tilesSelected[i]);
                            this.piecesSelected.RemoveAt(i);
                            this.tilesSelected.RemoveAt(i);
                            originalScales.RemoveAt(i);
                            blankPiecesSelected.RemoveAt(i);
                            
                        }
                    }
                    else if (tileDragged != null && (
                        isFirstIteration
                        || (this.IsContainedInLastPieceNeighbours(tilePieceDragged) && tilePieceDragged != null
                        && this.tilesSelected.Count < this.maxSelectedTiles
                        && this.IsValidTile(tileDragged)== true)))
                    {
                        // Reached on the very first pick, which needs no neighbour, or when the
                        // tile is adjacent to the last entry and the chain is below
                        // maxSelectedTiles.
                        if(isFirstIteration)
                        {
                            isFirstIteration = false;
                        }

                        if (this.tilesSelected.Count == 0)
                        {
                            // The start marker is created only for the first entry and is parented
                            // to this effect.
                            this.firstSelectedGraphic = GameObject.Instantiate(this.selectedGraphicPrefab, tileDragged.transform.position, Quaternion.identity, this.transform);
                        }

                        // Called before the lists grow, so it sees the previous entry as the last
                        // one.
                        this.AddToSelection(tileDragged, this.tilesSelected);
                        this.piecesSelected.Add(tilePieceDragged);
                        this.tilesSelected.Add(tileDragged);
                        blankPiecesSelected.Add(null);

                        for (int i = 0; i < tweens.Count; i++)
                        {
                            if (tweens[i].target == tileDragged.tileModelTransform)
                            {
                                // Completing a leftover shrink tween first makes localScale the
                                // pre-selection scale before it is recorded below.
                                tweens[i].Complete();
                                tweens.RemoveAt(i);

                                break;
                            }
                        }

                        originalScales.Add(tileDragged.tileModelTransform.localScale);

                        Tweener t = tileDragged.tileModelTransform.DOScale(tileDragged.tileModelTransform.localScale * this.selectScaleModifier, this.selectScaleDuration).SetEase(this.selectScaleAnimationCurve);
                        tweens.Add(t);

                        this.tilesTweensAndScales.Add(new TileTweenAndScale(tileDragged, t, tileDragged.tileModelTransform.localScale));

                        // Once the forced tile is in the chain, later frames use the real pointer
                        // position.
                        this.forcedTile = null;
                        raisedObject = null;
                    }
                }
                else if (blankPieceDragged != null && canLinkThroughBlanks)
                {
                    // Same trimming as for tiles, keyed on the blank's index in
                    // blankPiecesSelected.
                    if (blankPiecesSelected.Contains(blankPieceDragged))
                    {
                        var selectedTileIndex = blankPiecesSelected.IndexOf(blankPieceDragged);

                        for (int i = this.tilesSelected.Count - 1; i > selectedTileIndex; --i)
                        {
                            if (this.tilesSelected[i] != null)
                            {
                                for (int tweenIndex = 0; tweenIndex < tweens.Count; tweenIndex++)
                                {
                                    if (tweens[tweenIndex].target == this.tilesSelected[i].tileModelTransform)
                                    {
                                        tweens[tweenIndex].Kill();
                                        tweens.RemoveAt(tweenIndex);

                                        break;
                                    }
                                }

                                Tweener t = this.tilesSelected[i].tileModelTransform.DOScale(originalScales[i], this.selectScaleDuration).SetEase(this.selectScaleAnimationCurve);
                                tweens.Add(t);

                                for (int j = this.tilesTweensAndScales.Count - 1; j >= 0; --j)
                                {
                                    if (this.tilesSelected[i] == this.tilesTweensAndScales[j].tile)
                                    {
                                        this.tilesTweensAndScales.RemoveAt(j);
                                    }
                                }
                            }

                            this.RemoveTileSelection(this.tilesSelected[i]);
                            this.piecesSelected.RemoveAt(i);
                            this.tilesSelected.RemoveAt(i);
                            originalScales.RemoveAt(i);
                            blankPiecesSelected.RemoveAt(i);
                        }
                    }
                    else if (blankPieceDragged != null && (
                        (this.piecesSelected.Count == 0 && blankPieceDragged.HasLayers() == true)
                        || this.piecesSelected.Count > 0)
                        && (
                            isFirstIteration
                            || (this.IsContainedInLastPieceNeighbours(blankPieceDragged) 
                            && blankPieceDragged != null
                            && this.tilesSelected.Count < this.maxSelectedTiles)
                            ))
                    {
                        // A blank can start the chain only if it HasLayers; after that it needs
                        // the same adjacency and size limits as a tile.
                        if(isFirstIteration)
                        {
                            isFirstIteration = false;
                        }

                        if (this.tilesSelected.Count == 0)
                        {
                            this.firstSelectedGraphic = GameObject.Instantiate(this.selectedGraphicPrefab, blankPieceDragged.transform.position, Quaternion.identity, this.transform);
                        }

                        // Blank pieces get a link but no glow, plus a null tile entry.
                        this.AddToSelection(blankPieceDragged);
                        this.piecesSelected.Add(blankPieceDragged);
                        this.tilesSelected.Add(null);
                        originalScales.Add(Vector3.zero);
                        blankPiecesSelected.Add(blankPieceDragged);
                    }
                }
            }

            // Finished tweens are dropped so the searches above only look at live ones.
            for(int i = tweens.Count - 1; i >= 0; --i)
            {
                if(tweens[i].IsComplete())
                {
                    tweens.RemoveAt(i);
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// A non-empty specificTileType decides alone: a listed type is valid whatever its flags, and
    /// an unlisted one is not. With a null or empty list, the tile must be targetable,
    /// destructible, not already destroying and not moving.
    /// </summary>
    protected virtual bool IsValidTile(AbstractTile tile)
    {
        return (this.specificTileType != null && this.specificTileType.Contains(tile.tileType)) ||
               ((this.specificTileType == null || this.specificTileType.Count == 0)
                && tile.cantBeTarget == false && tile.isDestructible == true && tile.isDestroying == false && tile.IsMoving == false);
    }

    /// <summary>
    /// Returns the first collider hit by a ray from the camera through screenPos, limited to
    /// raycastDistance and the camera's culling mask, or null when nothing is hit.
    /// </summary>
    public Component GetInputComponent(Camera inputCamera, Vector2 screenPos)
    {
        var ray = inputCamera.ScreenPointToRay(screenPos);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, this.raycastDistance, inputCamera.cullingMask))
        {
            return hit.collider;
        }

        return null;
    }

    /// <summary>
    /// Needs at least one selected piece; matches only pieces listed in the last piece's neighbors.
    /// </summary>
    private bool IsContainedInLastPieceNeighbours(Match3BoardPiece draggedPiece)
    {
        foreach (Match3BoardPiece boardPiece in this.piecesSelected[this.piecesSelected.Count - 1].neighbors)
        {
            if (boardPiece != null && boardPiece == draggedPiece)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// With the defaults 3 and 5, a chain of 2 is rejected and chains of 3 to 5 launch.
    /// </summary>
    private bool EvaluateIsValidSelectionToLaunch()
    {
        if (this.piecesSelected.Count >= this.minSelectedTiles && this.piecesSelected.Count <= this.maxSelectedTiles)
        {
            return true;
        }

        return false;
    }

    #endregion

    #region Link methods

    /// <summary>
    /// Relinks the previous entry toward the new one: the previous tile's glow is pointed in the
    /// new direction, a link is placed between the two pieces, and the new tile glows in the same
    /// direction. The first tile simply glows RIGHT.
    /// </summary>
    private void AddToSelection(AbstractTile tile, List<AbstractTile> tilesSelected)
    {
        SWGlowEffectDirection direction = SWGlowEffectDirection.RIGHT;

        if (tilesSelected.Count > 0)
        {
            var lastTileSelected = tilesSelected.Last();
            direction = this.GetDirection(this.piecesSelected.Last().BoardPosition, tile.BoardPiece.BoardPosition);
            this.SelectTile(lastTileSelected, direction);

            this.AddLink(this.piecesSelected.Last().transform, tile.transform, direction);
        }

        this.SelectTile(tile, direction);
    }

    /// <summary>
    /// Blank pieces have no tile to glow, so only the link is added.
    /// </summary>
    private void AddToSelection(Match3BoardPiece piece)
    {
        SWGlowEffectDirection direction = SWGlowEffectDirection.RIGHT;

        if (this.piecesSelected.Count > 0)
        {
            var lastPieceSelected = this.piecesSelected.Last();

            direction = this.GetDirection(lastPieceSelected.BoardPosition, piece.BoardPosition);

            this.AddLink(lastPieceSelected.transform, piece.transform, direction);
        }
    }

    /// <summary>
    /// Expects tile to be the last entry, since it always hides the most recently added link; this
    /// is why the trimming loops walk from the end.
    /// </summary>
    private void RemoveTileSelection(AbstractTile tile)
    {
        this.SelectTile(tile, SWGlowEffectDirection.RIGHT, true);

        if (this.linksInScene.Count > 0)
        {
            var removingLink = this.linksInScene.Last();
            // Zero alpha, removal from linksInScene and parking far away together let
            // GetAvailableLink hand the link out again.
            this.SetLinkAlpha(removingLink, 0f);

            this.linksInScene.Remove(removingLink);
            removingLink.position = LinkAndDestroyEffect.MORDOR;
        }
    }

    #endregion

    #region Vibration methods

    /// <summary>
    /// Pieces without a tile are skipped; each sequence is kept so it can be stopped later.
    /// </summary>
    private void VibrateAllSelectedTiles(List<Match3BoardPiece> selectedPieces)
    {
        foreach (Match3BoardPiece boardPiece in selectedPieces)
        {
            if (boardPiece != null && boardPiece.Tile != null)
            {
                this.vibrateSequences.Add(this.VibrateTargetTile(boardPiece.Tile));
            }
        }
    }

    /// <summary>
    /// Rewind returns each tile model to the position it had when vibration began, and then the
    /// sequence is killed.
    /// </summary>
    private void StopVibrationForSurvivorTiles()
    {
        foreach (Sequence sequence in this.vibrateSequences)
        {
            if (sequence != null)
            {
                sequence.Rewind();
                sequence.Kill();
            }
        }
    }

    #endregion

    #region Disable OnBreak ScalePunch methods

    private void DisableOnBreakScalePunchForSelectedTiles(List<Match3BoardPiece> selectedPieces)
    {
        foreach (Match3BoardPiece boardPiece in selectedPieces)
        {
            if (boardPiece != null && boardPiece.Tile != null)
            {
                this.TriggerOnTileScalePunchDisable(boardPiece.Tile);
            }
        }
    }

    #endregion

    #region Reset scales methods

    /// <summary>
    /// Kills any unfinished grow tween and tweens each tile back to its recorded scale, then
    /// forgets all records.
    /// </summary>
    private void ResetTilesScales()
    {
        foreach(TileTweenAndScale tileTweenAndScale in this.tilesTweensAndScales)
        {
            if(tileTweenAndScale.tile != null && tileTweenAndScale.tweener != null)
            {
                if(tileTweenAndScale.tweener.IsComplete() == false)
                {
                    tileTweenAndScale.tweener.Kill();
                }

                tileTweenAndScale.tile.tileModelTransform.DOScale(tileTweenAndScale.originalScale, this.selectScaleDuration).SetEase(this.selectScaleAnimationCurve);
            }
        }

        this.tilesTweensAndScales.Clear();
    }

    #endregion

    #region Tutorial methods

    /// <summary>
    /// Moves the start marker and every link to the Foreground layer.
    /// </summary>
    private void ChangeTutorialLinksToNormalLinks()
    {
        var gameObjects = new List<GameObjectGraphicsLayerMover>();

        gameObjects.Add(new GameObjectGraphicsLayerMover(this.firstSelectedGraphic));

        foreach (Transform transformLink in this.linksInScene)
        {
            gameObjects.Add(new GameObjectGraphicsLayerMover(transformLink.gameObject));
        }

        foreach (var mover in gameObjects)
        {
            mover.ChangeLayers("Foreground");
        }
    }

    #endregion

    #region Deselect methods

    /// <summary>
    /// SelectTile ignores null tiles, so blank pieces need no check here; links are faded but stay
    /// in linksInScene.
    /// </summary>
    private void DeselectAll()
    {
        if (this.piecesSelected != null)
        {
            foreach (Match3BoardPiece boardPiece in this.piecesSelected)
            {
                this.SelectTile(boardPiece.Tile, SWGlowEffectDirection.RIGHT, true);
            }
        }

        foreach (Transform link in this.linksInScene)
        {
            this.FadeOutLink(link);
        }
    }

    /// <summary>
    /// Acts only on tiles whose graphic controller is an SWTileGraphicController; deselect turns
    /// the glow off and ignores direction.
    /// </summary>
    private void SelectTile(AbstractTile tile, SWGlowEffectDirection direction = SWGlowEffectDirection.RIGHT, bool deselect = false)
    {
        if (tile != null && tile.tileGraphicController != null && tile.tileGraphicController is SWTileGraphicController)
        {
            SWTileGraphicController sWTileGraphicController = tile.tileGraphicController as SWTileGraphicController;

            if (deselect == true)
            {
                sWTileGraphicController.DeactivateGlow();
            }
            else
            {
                sWTileGraphicController.ActivateGlow(SWGlowEffectType.DIRECTIONAL_GLOW, direction);
            }
        }
    }

    #endregion

    #region Support methods

    /// <summary>
    /// Maps the step between two coordinates to a glow direction. For example, from col 3 row 2 to
    /// col 2 row 3, dCol -1 and dRow 1 give DOWN_RIGHT; from col 2 row 2 to col 3 row 2 gives LEFT;
    /// equal columns give DOWN when the row grows and UP otherwise, including no change at all.
    /// </summary>
    private SWGlowEffectDirection GetDirection(BoardCoord coordFrom, BoardCoord coordTo)
    {
        var direction = SWGlowEffectDirection.RIGHT;

        var dCol = coordTo.col - coordFrom.col;
        var dRow = coordTo.row - coordFrom.row;

        if (dCol < 0)
        {
            direction = SWGlowEffectDirection.RIGHT;

            if (dRow > 0)
            {
                direction = SWGlowEffectDirection.DOWN_RIGHT;
            }
            else if (dRow < 0)
            {
                direction = SWGlowEffectDirection.RIGHT_UP;
            }
        }
        else if (dCol > 0)
        {
            direction = SWGlowEffectDirection.LEFT;

            if (dRow > 0)
            {
                direction = SWGlowEffectDirection.DOWN_LEFT;
            }
            else if (dRow < 0)
            {
                direction = SWGlowEffectDirection.UP_LEFT;
            }
        }
        else
        {
            direction = SWGlowEffectDirection.UP;

            if (dRow > 0)
            {
                direction = SWGlowEffectDirection.DOWN;
            }
        }

        return direction;
    }

    #endregion

    #region Link methods

    /// <summary>
    /// Centres a pooled link between the two transforms and rotates it by the angle for direction;
    /// diagonal directions also turn the inner sprite by 45 degrees. For example, DOWN_LEFT gives
    /// 135 on the link and 45 on the sprite.
    /// </summary>
    private void AddLink(Transform fromTransform, Transform toTransform, SWGlowEffectDirection direction)
    {
        var link = this.GetAvailableLink();
        var worldPositionFrom = fromTransform.position;
        var worldPositionTo = toTransform.position;
        var worldPositionLink = Vector3.Lerp(worldPositionFrom, worldPositionTo, 0.5f);
        var linkAngle = 0f;
        var linkInternalAngle = 0f;

        switch (direction)
        {
            case SWGlowEffectDirection.DOWN:
                linkAngle = 90f;
                break;
            case SWGlowEffectDirection.DOWN_LEFT:
                linkAngle = 135;
                linkInternalAngle = 45;
                break;
            case SWGlowEffectDirection.DOWN_RIGHT:
                linkAngle = 45;
                linkInternalAngle = 45;
                break;
            case SWGlowEffectDirection.UP:
                linkAngle = -90f;
                break;
            case SWGlowEffectDirection.RIGHT_UP:
                linkAngle = -45;
                linkInternalAngle = 45;
                break;
            case SWGlowEffectDirection.UP_LEFT:
                linkAngle = -135;
                linkInternalAngle = 45;
                break;
            case SWGlowEffectDirection.LEFT:
                linkAngle = 180;
                break;
            case SWGlowEffectDirection.RIGHT:
                linkAngle = 0;
                break;
        }

        link.position = worldPositionLink;

        var localEuler = link.localEulerAngles;
        localEuler.z = linkAngle;
        link.localEulerAngles = localEuler;

        var linkScript = link.GetComponent<LinkAndDestroy_Link>();

        // The link's own selection marker is moved onto the piece being joined.
        linkScript.selectedGraphicPrefab.transform.position = toTransform.position;

        var linkSpriteRenderer = linkScript.GetComponentInChildren<SpriteRenderer>();

        localEuler = linkSpriteRenderer.transform.localEulerAngles;
        localEuler.z = linkInternalAngle;
        linkSpriteRenderer.transform.localEulerAngles = localEuler;

        this.SetLinkAlpha(link, 1);

        AudioEventsBroadcaster.SendAudioEvent(this.linkSoundAudioEvent);
    }

    private void SetLinkAlpha(Transform linkTransform, float alpha)
    {
        // Reading Renderer.material gives this renderer its own material instance, so only this
        // link changes.
        var linkMaterial = linkTransform.GetComponent<Renderer>().material;
        var linkColor = linkMaterial.color;
        linkColor.a = alpha;
        linkMaterial.color = linkColor;
    }

    /// <summary>
    /// Hands out the first pool child not already in linksInScene, cloning linkGameObject into the
    /// pool when all are in use, and records the result as in use.
    /// </summary>
    private Transform GetAvailableLink()
    {
        Transform link = null;

        for (int i = 0; i < this.linksPool.childCount; ++i)
        {
            var pooledChild = this.linksPool.GetChild(i);

            if (this.linksInScene.Contains(pooledChild) == false)
            {
                link = pooledChild;
                break;
            }
        }

        if (link == null && this.linkGameObject != null)
        {
            link = GameObject.Instantiate(this.linkGameObject).transform;
            link.SetParent(this.linksPool);
        }

        if (link != null)
        {
            this.linksInScene.Add(link);
        }

        return link;
    }

    /// <summary>
    /// Started by method name, so StopAllCoroutines also ends any fade in progress.
    /// </summary>
    private void FadeOutLink(Transform linkTransform)
    {
        this.StartCoroutine("FadeOutLinkCoroutine", linkTransform);
    }

    IEnumerator FadeOutLinkCoroutine(Transform linkTransform)
    {
        var time = 0f;
        var linkMaterial = linkTransform.GetComponent<Renderer>().material;
        var linkColor = linkMaterial.color;

        var alphaOrigin = linkColor.a;

        // Linear fade from the starting alpha; with 0.35 s and a starting alpha of 1, alpha is 0.5
        // once 0.175 s have passed.
        while (time < this.linkFadeOutDuration)
        {
            yield return null;

            time += Time.deltaTime;
            linkColor.a = Mathf.Lerp(alphaOrigin, 0, time / this.linkFadeOutDuration);
            linkMaterial.color = linkColor;
        }

        // Frame time can overshoot the duration, so alpha is set to exactly zero at the end.
        linkColor.a = 0;
        linkMaterial.color = linkColor;
    }

    #endregion

    #region Destruct tiles methods

    private GameObject SpawnSelectedGraphicOnTile(Match3BoardPiece piece)
    {
        GameObject go = null;

        go = GameObject.Instantiate(this.selectedGraphicPrefab);
        go.transform.position = piece.transform.position;
        go.transform.SetParent(Match3Manager.Instance.fxPool);

        return go;
    }

    /// <summary>
    /// Gravity is turned off for every selected tile before any break, so none fall mid-sequence.
    /// Each piece waits delayBetweenDestructions even when it holds no tile: four pieces at 0.25 s
    /// take about 1 s.
    /// </summary>
    private IEnumerator MarkAllAffectedTiles()
    {
        foreach (Match3BoardPiece boardPiece in this.piecesSelected)
        {
            if (boardPiece.Tile != null)
            {
                boardPiece.Tile.gravity.AffectsGravity = false;
            }
        }

        for (int i = 0; i < this.piecesSelected.Count; i++)
        {
            if (this.piecesSelected[i] != null && this.piecesSelected[i].Tile != null)
            {
                this.piecesSelected[i].Tile.BreakGem(false);
            }
            yield return new WaitForSeconds(delayBetweenDestructions);
        }

        yield return null;
    }

    /// <summary>
    /// Polls once per frame until isFinished is set, breaking any selected tile whose hit renderer
    /// has not been instantiated.
    /// </summary>
    private IEnumerator MarkDelayedAffectedTiles()
    {
        while(this.isFinished == false)
        {
            yield return null;

            for (int i = 0; i < this.piecesSelected.Count; i++)
            {
                if (this.piecesSelected[i] != null && this.piecesSelected[i].Tile != null && this.piecesSelected[i].Tile.tileGraphicController.IsTileHitByTriggerRendererInstantiated() == false)
                {
                    this.piecesSelected[i].Tile.BreakGem(false);
                }
            }
        }

        yield return null;
    }

    /// <summary>
    /// Builds a sequence of four random local moves, each within shakeAmmount of the starting local
    /// position; with the defaults one loop takes 4 × 0.02 = 0.08 s. SetLoops(-1) repeats it until
    /// StopVibrationForSurvivorTiles kills it.
    /// </summary>
    private Sequence VibrateTargetTile(AbstractTile tile)
    {
        var delay = this.vibrateTime;
        var localPosition = tile.tileModelTransform.localPosition;
        var vibrateSequence = DOTween.Sequence();
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(localPosition + UnityEngine.Random.insideUnitSphere * this.shakeAmmount, delay));
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(localPosition + UnityEngine.Random.insideUnitSphere * this.shakeAmmount, delay));
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(localPosition + UnityEngine.Random.insideUnitSphere * this.shakeAmmount, delay));
        vibrateSequence.Append(tile.tileModelTransform.DOLocalMove(localPosition + UnityEngine.Random.insideUnitSphere * this.shakeAmmount, delay));
        vibrateSequence.SetLoops(-1);
        vibrateSequence.Play();

        return vibrateSequence;
    }

    /// <summary>
    /// Tiles are destroyed between before and after events; a piece without a tile that HasLayers
    /// is hit instead. One sound request is made for the whole chain.
    /// </summary>
    private void DestroyAllAffectedTilesAndBlankPieces()
    {
        for (int i = 0; i < this.piecesSelected.Count; i++)
        {
            if (this.piecesSelected[i] != null)
            {
                if (this.piecesSelected[i].Tile != null)
                {
                    if (this.OnBeforeDestroyTile != null)
                    {
                        this.OnBeforeDestroyTile(this.piecesSelected[i].Tile);
                    }

                    this.piecesSelected[i].Tile.Destroy(true, true, true, true);

                    if (this.OnAfterDestroyTile != null)
                    {
                        OnAfterDestroyTile(this.piecesSelected[i].Tile);
                    }
                }
                else if (this.piecesSelected[i].HasLayers() == true)
                {
                    if (this.OnBeforeHitTile != null)
                    {
                        this.OnBeforeHitTile(this.piecesSelected[i].Tile);
                    }
                    this.piecesSelected[i].HitPiece();
                    if (this.OnAfterHitTile != null)
                    {
                        this.OnAfterHitTile(this.piecesSelected[i].Tile);
                    }
                }
            }
        }

        this.RequestSFX(0);
    }

    /// <summary>
    /// The destructor starts on the first piece and follows a Catmull-Rom path through the rest;
    /// with 4 pieces and 0.25 s it takes 1 s, matching MarkAllAffectedTiles. With a single piece
    /// there is no path and it stays where it was spawned.
    /// </summary>
    private void LaunchDestructorAnimation()
    {
        var destructor = this.SpawnDestructorEffect();
        var positionsToMoveLight = new List<Vector3>();

        for (int i = 1; i < this.piecesSelected.Count; i++)
        {
            if (this.piecesSelected[i] != null)
            {
                positionsToMoveLight.Add(this.piecesSelected[i].transform.position);
            }
        }

        if (positionsToMoveLight.Count > 0)
        {
            destructor.DOPath(positionsToMoveLight.ToArray(), this.delayBetweenDestructions * this.piecesSelected.Count, PathType.CatmullRom, PathMode.Full3D, 20, Color.green).SetEase(Ease.Linear);
        }

        if (OnLaunchedDestructionAnimation != null)
        {
            OnLaunchedDestructionAnimation(this);
        }
    }

    /// <summary>
    /// Parented to this effect, so it goes when the effect object is destroyed.
    /// </summary>
    private Transform SpawnDestructorEffect()
    {
        var destructor = GameObject.Instantiate(this.destructorGraphicPrefab).transform;
        destructor.position = this.piecesSelected[0].transform.position;
        destructor.SetParent(this.transform);

        AudioEventsBroadcaster.SendAudioEvent(this.destructorSoundAudioEvent);

        return destructor;
    }

    #endregion

    #region Input methods

    /// <summary>
    /// Clearing piecesSelected before DeselectAll means only the links are faded here. Input is
    /// re-enabled with the same key used by DisableInput, and isFinished keeps OnDestroy from
    /// running this again.
    /// </summary>
    private void FinishEffect(bool correctFinish)
    {
        this.piecesSelected.Clear();
        this.DeselectAll();

        if (this.OnFinishLinkAndDestroy != null)
        {
            this.OnFinishLinkAndDestroy(correctFinish);
        }

        if (Match3Manager.IsInstanceValid)
        {
            Match3Manager.Instance.tileSwitchInput.EnableInput(this);
        }

        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerUp -= HandleOnFingerUp;
        }

        this.isFinished = true;
    }

    #endregion
}
