/*
 * Renders the backing of one board tile and its seams. After the base refreshes the eight cached
 * neighbours, UpdateRenderer turns each one into a gap flag held in fields. UpdateLines uses those
 * flags to trim or hide the right and bottom inner lines, and UpdateEdges uses them to choose the
 * border pieces on four edge children. InitComponent must record the lines' starting scales before
 * any line update, since each update scales from them.
 */
using UnityEngine;

/// <summary>
/// Method List:
/// Background
/// Lines
/// LinesTrans
/// LineRT
/// LineRB
/// LineBR
/// LineBL
/// public override void InitComponent()
/// public override void SetColor(Color _rendererColor)
/// protected override void UpdateRenderer()
/// protected virtual void UpdateLines()
/// protected virtual void UpdateEdges()
/// protected virtual bool IsEmpty(BoardPieceRenderer.LinkSense linkSense, bool checkAllowFalling = true)
/// </summary>

public class BackgroundBoardPieceRenderer : BoardPieceRenderer
{
    public Material defaultColoredMaterial;

    /// <summary>
    /// One flag per direction, true when IsEmpty treats that neighbour as a gap. The flags are
    /// valid only after UpdateRenderer has set them.
    /// </summary>
    private bool emptyL, emptyT, emptyR, emptyB, emptyTL, emptyTR, emptyBL, emptyBR;

    private GameObject background;
    private GameObject lines;
    private Transform linesTrans;
    private Transform lineRT;
    private Transform lineRB;
    private Transform lineBR;
    private Transform lineBL;

    private Vector3 lineRT_initialScale;
    private Vector3 lineRB_initialScale;
    private Vector3 lineBR_initialScale;
    private Vector3 lineBL_initialScale;

    /// <summary>
    /// Child lookups by name are cached after the first call, so the prefab must contain each named
    /// child.
    /// </summary>
    public GameObject Background
    {
        get
        {
            if (background == null)
            {
                background = transform.FindChild("Background").gameObject;
            }

            return background;
        }
    }

    public GameObject Lines
    {
        get
        {
            if (lines == null)
            {
                lines = transform.FindChild("Lines").gameObject;
            }

            return lines;
        }
    }

    public Transform LinesTrans
    {
        get
        {
            return Lines.transform;
        }
    }

    public Transform LineRT
    {
        get
        {
            if (lineRT == null)
            {
                lineRT = LinesTrans.FindChild("LineRightTop").transform;
            }

            return lineRT;
        }
    }

    public Transform LineRB
    {
        get
        {
            if (lineRB == null)
            {
                lineRB = LinesTrans.FindChild("LineRightBottom").transform;
            }

            return lineRB;
        }
    }

    public Transform LineBR
    {
        get
        {
            if (lineBR == null)
            {
                lineBR = LinesTrans.FindChild("LineBottomRight").transform;
            }

            return lineBR;
        }
    }

    public Transform LineBL
    {
        get
        {
            if (lineBL == null)
            {
                lineBL = LinesTrans.FindChild("LineBottomLeft").transform;
            }

            return lineBL;
        }
    }

    public override void InitComponent()
    {
        base.InitComponent();

        // UpdateLines resets each line to these scales before shortening it. If they were never
        // recorded, the fields stay Vector3.zero and every reset would shrink the lines to
        // nothing.
        lineRT_initialScale = LineRT.localScale;
        lineRB_initialScale = LineRB.localScale;
        lineBL_initialScale = LineBL.localScale;
        lineBR_initialScale = LineBR.localScale;
    }

    public override void SetColor(Color _rendererColor)
    {
        base.SetColor(_rendererColor);

        // Sets the colour on the material asset itself, so every renderer using
        // defaultColoredMaterial changes too.
        defaultColoredMaterial.SetColor("_Color", rendererColor);
    }

    protected override void UpdateRenderer()
    {
        // The base call refills nearPieces and the flags below read it, so this order matters.
        base.UpdateRenderer();

        emptyL = IsEmpty(LinkSense.LEFT);
        emptyT = IsEmpty(LinkSense.TOP);
        emptyR = IsEmpty(LinkSense.RIGHT);
        emptyB = IsEmpty(LinkSense.BOTTOM);
        emptyTL = IsEmpty(LinkSense.TOP_LEFT);
        emptyTR = IsEmpty(LinkSense.TOP_RIGHT);
        emptyBL = IsEmpty(LinkSense.BOTTOM_LEFT);
        emptyBR = IsEmpty(LinkSense.BOTTOM_RIGHT);

        // When this tile's own piece is empty and doesn't allow falling, the background and lines
        // are hidden. A null boardPiece counts as not empty.
        bool isEmptyTile = boardPiece != null && boardPiece.IsEmpty && !boardPiece.AllowTileFalling;

        if (isEmptyTile == true)
        {
            Background.SetActive(false);
            Lines.SetActive(false);
        } else {
            Background.SetActive(true);
            Lines.SetActive(true);

            // The lines are re-enabled each time because a previous UpdateLines may have hidden
            // some of them.
            LineRB.gameObject.SetActive(true);
            LineRT.gameObject.SetActive(true);
            LineBL.gameObject.SetActive(true);
            LineBR.gameObject.SetActive(true);

            UpdateLines();
        }

        UpdateEdges();
    }

    protected virtual void UpdateLines()
    {
        // Shortening factor for a line that meets a gap: a y scale of 1.0 becomes 0.7.
        float curv = 0.7f;
        LineRT.localScale = lineRT_initialScale;
        LineRB.localScale = lineRB_initialScale;
        LineBL.localScale = lineBL_initialScale;
        LineBR.localScale = lineBR_initialScale;
        // The right lines need a right neighbour. With one present, the top line shrinks when top
        // or top-right is a gap, and the bottom line when bottom or bottom-right is. Example: T a
        // gap, with B and BR filled, gives a short LineRT and a full LineRB.
        if (!emptyR)
        {
            if (emptyT || emptyTR)
            {
                LineRT.localScale = new Vector3(lineRT_initialScale.x, lineRT_initialScale.y * curv, lineRT_initialScale.z);
            }
            if (emptyB || emptyBR)
            {
                LineRB.localScale = new Vector3(lineRB_initialScale.x, lineRB_initialScale.y * curv, lineRB_initialScale.z);
            }
        } else
        {
            LineRT.gameObject.SetActive(false);
            LineRB.gameObject.SetActive(false);
        }

        // The same rule applies along the bottom, with left and right in place of top and bottom.
        if (!emptyB)
        {
            if (emptyL || emptyBL)
            {
                LineBL.localScale = new Vector3(lineBL_initialScale.x, lineBL_initialScale.y * curv, lineBL_initialScale.z);
            }
            if (emptyR || emptyBR)
            {
                LineBR.localScale = new Vector3(lineBR_initialScale.x, lineBR_initialScale.y * curv, lineBR_initialScale.z);
            }
        } else
        {
            LineBL.gameObject.SetActive(false);
            LineBR.gameObject.SetActive(false);
        }
    }

    protected virtual void UpdateEdges()
    {
        EdgeBackgroundBoardPieceRenderer[] edgeRenders = new EdgeBackgroundBoardPieceRenderer[4];
        // The edge children are fetched on every call and stored in LinkSense side order: Left,
        // Top, Right, Bottom.
        Transform edgesTrans = transform.FindChild("Edges");

        edgeRenders[0] = edgesTrans.FindChild("Left").GetComponent<EdgeBackgroundBoardPieceRenderer>();
        edgeRenders[1] = edgesTrans.FindChild("Top").GetComponent<EdgeBackgroundBoardPieceRenderer>();
        edgeRenders[2] = edgesTrans.FindChild("Right").GetComponent<EdgeBackgroundBoardPieceRenderer>();
        edgeRenders[3] = edgesTrans.FindChild("Bottom").GetComponent<EdgeBackgroundBoardPieceRenderer>();

        bool isEmptyTile = boardPiece != null && boardPiece.IsEmpty && !boardPiece.AllowTileFalling;

        if (isEmptyTile == true)
        {
            edgeRenders[2].ShowEdge(false, false, false, false, false);
            edgeRenders[3].ShowEdge(false, false, false, false, false);
            edgeRenders[0].ShowEdge(false, false, false, false, false);
            edgeRenders[1].ShowEdge(false, false, false, false, false);
        } else {
            // Per side, each outer corner shows when this side, the adjoining side and the
            // diagonal between them are all gaps. The line shows when this side is a gap. Each
            // inverted corner shows when this side is a gap but that end's diagonal is filled.
            // Ends run bottom-top on Left, left-right on Top, top-bottom on Right and right-left
            // on Bottom. Example: L, T and TL gaps with B and BL filled gives corner1 off, line
            // on, corner2 on, inverted1 on, inverted2 off.
            edgeRenders[0].ShowEdge(emptyL && emptyB && emptyBL, emptyL, emptyL && emptyT && emptyTL, (emptyL && !emptyBL), (emptyL && !emptyTL));
            edgeRenders[1].ShowEdge(emptyT && emptyL && emptyTL, emptyT, emptyT && emptyR && emptyTR, (emptyT && !emptyTL), (emptyT && !emptyTR));
            edgeRenders[2].ShowEdge(emptyR && emptyT && emptyTR, emptyR, emptyR && emptyB && emptyBR, (emptyR && !emptyTR), (emptyR && !emptyBR));
            edgeRenders[3].ShowEdge(emptyB && emptyR && emptyBR, emptyB, emptyB && emptyL && emptyBL, (emptyB && !emptyBR), (emptyB && !emptyBL));
        }
    }

    /// <summary>
    /// A neighbour is a gap when its slot is null (off the board or not a Match3BoardPiece), when
    /// it is empty and doesn't allow falling, or when it is a tunnel piece.
    /// </summary>
    protected virtual bool IsEmpty(LinkSense linkSense, bool checkAllowFalling = true)
    {
        return nearPieces[(int)linkSense] == null || (nearPieces[(int)linkSense].IsEmpty && !nearPieces[(int)linkSense].AllowTileFalling) || nearPieces[(int)linkSense].isTunnelPiece;
    }
}
