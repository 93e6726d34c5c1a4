/*
 * Clears tiles and board layers over a rectangle of the board whose position was stored in shared
 * temporary data. On entry it reads that position and a size, then runs a set number of waves one
 * after another. Each wave waits, collects the pieces in the rectangle and destroys one cage panel
 * covering any of them. It then destroys the matching tiles and board layers and asks the match-3
 * logic to recheck board stability. Options choose a tile type filter, full or per-layer
 * destruction, whether tiles use their own destroy calls or are removed at once, and whether
 * borders are recalculated.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;

public class DestroyTilesAction : AbstractAction
{
    public DestroyTilesActionData editorData = new DestroyTilesActionData();

    protected DestroyTilesActionData Data { get { return (DestroyTilesActionData)data; } }

    public override void InitData()
    {
        data = new DestroyTilesActionData(editorData);
    }

    public override void InitComponent()
    {
        base.InitComponent();
    }

    public override void OnEnter()
    {
        base.OnEnter();

        // An empty keyForManageData falls back to the shared boardPieceKey, so an action can read
        // a position stored under a custom key.
        string key = string.IsNullOrEmpty(Data.keyForManageData) ? AbstractAction.boardPieceKey : Data.keyForManageData;
        object boardData = GetTemporalData(key);
        // (-1,-1) marks "no position". When nothing is stored, OnEnter starts no waves.
        Vector2 boardPos = (boardData != null) ? (Vector2)boardData : new Vector2(-1, -1);

        Vector2 size = new Vector2(1, 1);
        // forceSizeOne pins the area to a single piece. Otherwise a stored size wins over the
        // character animator's sizeOnBoard.
        if (!Data.forceSizeOne)
        {
            object resultSizeBoard = GetTemporalData(AbstractAction.sizeOnBoardKey);
            size = (resultSizeBoard != null) ? (Vector2)resultSizeBoard : Character.Animator.sizeOnBoard;
        }

        if (!boardPos.Equals(new Vector2(-1, -1)))
        {
            DestroyTiles(boardPos, size);
        }
    }

    public override System.Collections.Generic.Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> jsonData = new Dictionary<string, object>()
        {
            {this.GetType().Name, Data.Serialize()},
        };

        return jsonData;
    }

    public override void Deserialize(object jsonData)
    {
        this.editorData = new DestroyTilesActionData();
        this.editorData.Deserialize(jsonData);
    }

    void DestroyTiles(Vector2 boardPos, Vector2 size)
    {
        StartCoroutine(DoWaveDestroy(boardPos, size));
    }

    IEnumerator DoWaveDestroy(Vector2 boardPos, Vector2 size)
    {
        // Waves run one after another. Each wave waits delayBetweenRows before it starts. The
        // finish event is raised once, after the last wave.
        for (int i = 0; i < Data.waves; i++)
        {
            yield return StartCoroutine(DestroyTilesAsync(boardPos, size));
        }
        RaiseOnFinishAction();
    }

    IEnumerator DestroyTilesAsync(Vector2 boardPos, Vector2 size)
    {
        BoardData board = Match3Manager.Instance.boardData;
        // Every wave, including the first, waits delayBetweenRows before reading the pieces, so
        // each wave sees the board as the previous wave left it.
        yield return new WaitForSeconds(Data.delayBetweenRows);
        List<AbstractBoardPiece> affectedPieces = Singleton<RenneZoUtils>.Instance.GetBoardPieces(boardPos, size);

        //Destroy cage panels
        List<CagePanel> cagePanels = CagePanel.allCagePanels;
        // Shared by both loops. Once a cage covering any affected piece is destroyed, the outer
        // loop stops too, so each wave removes at most one cage.
        bool found = false;
        foreach(CagePanel cagePanel in cagePanels)
        {
            foreach(AbstractBoardPiece boardPiece in cagePanel.coveredPieces)
            {
                if (affectedPieces.Contains(boardPiece))
                {
                    cagePanel.DestroyCagePanel();
                    found = true;
                    break;
                }
            }

            if (found)
            {
                break;
            }
        }

        foreach (AbstractBoardPiece piece in affectedPieces)
        {
            DestroyPieceAndTile(piece);
        }
        
        // Runs once per wave, after every piece has been handled.
        if(Data.updateRender) Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
        Match3Manager.Instance.logic.TryCheckStableBoard();
    }

    void DestroyPieceAndTile(AbstractBoardPiece piece)
    {
        if (piece == null)
            return;

        AbstractTile tile = piece.Tile;
        if (tile != null && IsTileType(tile))
        {
            if (Data.destroyWithPoints)
            {
                if (Data.forceFullDestroy)
                {
                    tile.ForceTileDestroy(true, true, true, true);
                }
                else
                {
                    // layersToDestroy is a float, so the loop runs once for each integer i below
                    // it. A value of 1 gives one call; 2.5 gives three calls (i = 0, 1, 2).
                    for (int i = 0; i < Data.layersToDestroy; i++)
                    {
                        tile.Destroy(true, true, true, true);
                    }
                }
            }
            else
            {
                // Without points, the tile object is removed immediately and skips the tile's own
                // destroy calls.
                UnityEngine.Object.DestroyImmediate(tile.gameObject);
            }
        }

        if (Data.destroyBoardPiece)
        {
            // Only layered pieces lose anything. Other piece types are left as they are even when
            // destroyBoardPiece is set.
            if (piece is LayeredBoardPiece)
            {
                LayeredBoardPiece layeredBoardPiece = (LayeredBoardPiece)piece;
                if (Data.forceFullDestroy)
                {
                    layeredBoardPiece.ForceDestroy();
                }
                else
                {
                    // Without a full destroy, each wave peels one layer per piece; for example, 3
                    // layers become 2.
                    layeredBoardPiece.ManualSetLayers(layeredBoardPiece.NumLayers - 1);
                }
            }
        }
        
    }

    protected virtual bool IsTileType(AbstractTile tile)
    {
        // With specificType off, every tile matches. The method is virtual, so subclasses can
        // replace the filter.
        return (!Data.specificType) || (tile.tileType == Data.tileType);
    }

    [System.Serializable]
    public class DestroyTilesActionData : AbstractAction.AbstractActionData
    {
        [TileType]
        public int tileType;
        public bool specificType, forceFullDestroy, forceSizeOne;
        public int waves = 1;
        public float layersToDestroy = 1;
        public float delayBetweenRows = 0.1F;
        public bool updateRender = true;
        public bool destroyBoardPiece = true;
        public bool destroyWithPoints = true;

        #region Serialization

        public DestroyTilesActionData(){}

        public DestroyTilesActionData(DestroyTilesActionData other) : base(other)
        {
            this.specificType = other.specificType;
            this.tileType = other.tileType;
            this.waves = other.waves;
            this.layersToDestroy = other.layersToDestroy;
            this.delayBetweenRows = other.delayBetweenRows;
            this.forceFullDestroy = other.forceFullDestroy;
            this.updateRender = other.updateRender;
            this.destroyBoardPiece = other.destroyBoardPiece;
            this.destroyWithPoints = other.destroyWithPoints;
            this.forceSizeOne = other.forceSizeOne;
        }

        public override System.Collections.Generic.Dictionary<string, object> Serialize()
        {
            Dictionary<string, object> serializedData = base.Serialize();
            serializedData.Add("specificType", this.specificType);
            serializedData.Add("tileType", this.tileType);
            serializedData.Add("waves", this.waves);
            serializedData.Add("layersToDestroy", this.layersToDestroy);
            serializedData.Add("delayBetweenRows", this.delayBetweenRows);
            serializedData.Add("forceFullDestroy", this.forceFullDestroy);
            serializedData.Add("updateRender", this.updateRender);
            serializedData.Add("destroyBoardPiece", this.destroyBoardPiece);
            serializedData.Add("destroyWithPoints", this.destroyWithPoints);
            serializedData.Add("forceSizeOne", this.forceSizeOne);
            return serializedData;
        }

        public override void Deserialize(object jsonData)
        {
            base.Deserialize(jsonData);
            var data = (Dictionary<string, object>)jsonData;
            this.specificType = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "specificType", false);
            this.tileType = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "tileType", 0);
            // Missing keys load waves and layersToDestroy as 1, the field defaults.
            this.waves = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "waves", 1);
            this.layersToDestroy = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "layersToDestroy", 1.0f);
            // A missing delayBetweenRows loads 0, not the 0.1 field default, so such waves start
            // with no added wait.
            this.delayBetweenRows = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "delayBetweenRows", 0.0f);
            this.forceFullDestroy = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "forceFullDestroy", false);
            this.updateRender = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "updateRender", true);
            this.destroyBoardPiece = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "destroyBoardPiece", true);
            this.destroyWithPoints = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "destroyWithPoints", true);
            this.forceSizeOne = ObnoNex.Utils.RenneZoUtils.TryGetValue(data, "forceSizeOne", false);
        }
        #endregion
    }
}
