/*
 * Builds a tile's outline from four quarter slots, each with a foreground and a background
 * MeshFilter. For every quarter it picks a rounded, border, plain or inner-corner mesh, depending
 * on which neighbours hold a tile of the same type. UpdateRenderer runs SetSlotSprite once per
 * filter; SetSlotSprite reads the two orthogonal neighbours of its quarter and, only when both
 * match, the diagonal one. Orientation comes from the rotations cached in Start plus mirror flips
 * through FlipX and FlipY, so the cached rotations must exist before any update.
 */
using UnityEngine;

public class SWMeshNeighbourRenderer : SWNeighbourRender
{
    [Header("Mesh Piece Slots")]
    public Mesh rounded;
    public Mesh normalBorder;
    public Mesh normal;
    public Mesh corner;
    /// <summary>
    /// Index 0 to 3 maps to TOPLEFT, TOPRIGHT, BOTTOMLEFT and BOTTOMRIGHT in UpdateRenderer;
    /// slotsRendererbg uses the same order.
    /// </summary>
    public MeshFilter[] slotsRenderer = new MeshFilter[4];
    public MeshFilter[] slotsRendererbg = new MeshFilter[4];

    /// <summary>
    /// Baseline local rotations of the four foreground slots. Every mesh choice starts from one of
    /// these rather than from the slot's current rotation, so repeated updates do not add up turns.
    /// </summary>
    Quaternion[] initialLocalRot = new Quaternion[4];

    protected override void Start()
    {
        // Read while the slots still hold their authored rotations, before any update can
        // overwrite them.
        for (int i = 0; i < 4; ++i)
            initialLocalRot[i] = slotsRenderer[i].transform.localRotation;

        base.Start();

        // If base.Start already found the board piece, its coroutine ran to completion without
        // yielding and this call draws at once; otherwise the null check in UpdateRenderer makes
        // this call do nothing.
        UpdateRenderer();
    }

    /// <summary>
    /// Draws nothing until the board piece renderer is known, because every neighbour test indexes
    /// its NearPieces.
    /// </summary>
    public override void UpdateRenderer()
    {
        if (myBoardPieceRenderer != null)
        {
            SetSlotSprite(PieceSlot.TOPLEFT, ref slotsRenderer[0]);
            // Background filters get the rotation cached for the matching foreground slot, since
            // initialLocalRot is read only from slotsRenderer.
            SetSlotSprite(PieceSlot.TOPLEFT, ref slotsRendererbg[0]);
            SetSlotSprite(PieceSlot.TOPRIGHT, ref slotsRenderer[1]);
            SetSlotSprite(PieceSlot.TOPRIGHT, ref slotsRendererbg[1]);
            SetSlotSprite(PieceSlot.BOTTOMLEFT, ref slotsRenderer[2]);
            SetSlotSprite(PieceSlot.BOTTOMLEFT, ref slotsRendererbg[2]);
            SetSlotSprite(PieceSlot.BOTTOMRIGHT, ref slotsRenderer[3]);
            SetSlotSprite(PieceSlot.BOTTOMRIGHT, ref slotsRendererbg[3]);
        }
    }

    protected override bool IsSameOwner(BoardPieceRenderer.LinkSense linkSense)
    {
        // The base check confirms that the neighbour piece and its tile are non-null, and only
        // then is the neighbour's tileType read; a neighbour of another type counts as unlinked.
        bool same = base.IsSameOwner(linkSense);
        if (same)
        {
            // NearPieces is indexed by the LinkSense value cast to int, so the enum order has to
            // match the array layout.
            int neighbourtype = myBoardPieceRenderer.NearPieces[(int)linkSense].Tile.tileType;
            same = (this.tileType == neighbourtype);
        }
        
        return same;
    }

    /// <summary>
    /// No matching neighbour gives rounded. Only the vertical neighbour (top or bottom) gives
    /// normalBorder at the cached rotation. Only the horizontal neighbour gives normalBorder turned
    /// −90° about z. Both give normal when the diagonal also matches, else corner. A null filter is
    /// skipped.
    /// </summary>
    protected virtual void SetSlotSprite(PieceSlot _type, ref MeshFilter meshFilter)
    {
    	if (meshFilter != null)
    	{
            switch (_type)
            {
                // Top-left is the unflipped reference: every branch here resets both flips to
                // false.
                case PieceSlot.TOPLEFT:
                    {
                        bool left = IsSameOwner(BoardPieceRenderer.LinkSense.LEFT);
                        bool top = IsSameOwner(BoardPieceRenderer.LinkSense.TOP);

                        if (!left && !top) // piece free
                        {
                            meshFilter.mesh = rounded;
                            // Scale is reset on every branch, so a flip left by an earlier update
                            // does not survive a change of mesh.
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            // Restores the cached local rotation, so any parent rotation still
                            // applies.
                            meshFilter.transform.localRotation = initialLocalRot[0];
                        } 
                        else if (!left && top) // piece top neighbourd
                        { 
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            meshFilter.transform.localRotation = initialLocalRot[0];
                        }
                        else if (left && !top) // piece left neighbourd
                        { 
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            Vector3 lrot = initialLocalRot[0].eulerAngles;
                            lrot.z = lrot.z - 90;
                            // Example: a cached rotation of (0, 0, 0) becomes (0, 0, −90).
                            meshFilter.transform.localRotation = Quaternion.Euler(lrot);
                        }
                        else if (left && top) // piece left & top neighbourd
                        { 
                            // The diagonal is read only here, when both sides already match.
                            bool topleft = IsSameOwner(BoardPieceRenderer.LinkSense.TOP_LEFT);

                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            meshFilter.transform.localRotation = initialLocalRot[0];

                            meshFilter.mesh = topleft ? normal : corner;
                        }
                        break;
                    }
                // Mirror of top-left across the vertical axis: the rounded, top-only border and
                // corner meshes set X to −1, while the plain mesh and the rotated border keep X at
                // 1.
                case PieceSlot.TOPRIGHT:
                    {
                        bool right = IsSameOwner(BoardPieceRenderer.LinkSense.RIGHT);
                        bool top = IsSameOwner(BoardPieceRenderer.LinkSense.TOP);

                        if (!right && !top) // piece free
                        {
                            meshFilter.mesh = rounded;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, true);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            meshFilter.transform.localRotation = initialLocalRot[1];
                        }
                        else if (!right && top) // piece top neighbourd
                        {
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, true);
							meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            meshFilter.transform.localRotation = initialLocalRot[1];
                        }
                        else if (right && !top) // piece right neighbourd
                        {
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            // The right-only border uses the same −90° z turn as top-left's
                            // left-only case, without a mirror.
                            Vector3 lrot = initialLocalRot[1].eulerAngles;
                            lrot.z = lrot.z - 90;
                            meshFilter.transform.localRotation = Quaternion.Euler(lrot);
                        }
                        else if (right && top) // piece right & top neighbourd
                        {
                            bool topright = IsSameOwner(BoardPieceRenderer.LinkSense.TOP_RIGHT);

                            if (topright)
                            {
                                meshFilter.mesh = normal;
                                meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                                meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                                meshFilter.transform.localRotation = initialLocalRot[1];
                            } 
                            else 
                            {
                                meshFilter.mesh = corner;
                                meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, true);
                                meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                                meshFilter.transform.localRotation = initialLocalRot[1];
                            }
                        }
                        break;
                    }
                // Mirror of top-left across the horizontal axis for the rounded and corner meshes
                // (Y set to −1); the bottom-only border and the plain mesh stay unflipped.
                case PieceSlot.BOTTOMLEFT:
                    {
                        bool left = IsSameOwner(BoardPieceRenderer.LinkSense.LEFT);
                        bool bottom = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM);

                        // Read once here, but only changed and applied by the left-only branch.
                        Vector3 lrot = initialLocalRot[2].eulerAngles;

                        if (!left && !bottom) // piece free
                        {
                            meshFilter.mesh = rounded;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, true);
                            meshFilter.transform.localRotation = initialLocalRot[2];
                        }
                        else if (!left && bottom) // piece bottom neighbourd
                        {
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            meshFilter.transform.localRotation = initialLocalRot[2];
                        }
                        else if (left && !bottom) // piece left neighbourd
                        {
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            lrot.z = lrot.z - 90;
                            // From a cached (0, 0, 0) this gives Euler (180, 180, −90), unlike the
                            // (0, 0, −90) used by the top slots.
                            lrot.x = lrot.x + 180;
                            lrot.y = lrot.y + 180;
                            meshFilter.transform.localRotation = Quaternion.Euler(lrot);
                        }
                        else if (left && bottom) // piece left & bottom neighbourd
                        {
                            bool bottomleft = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM_LEFT);
                            if (bottomleft)
                            {
                                meshFilter.mesh = normal;
                                meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                                meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                                meshFilter.transform.localRotation = initialLocalRot[2];
                            }
                            else
                            {
                                meshFilter.mesh = corner;
                                meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                                meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, true);
                                meshFilter.transform.localRotation = initialLocalRot[2];
                            }
                        }
                        break;
                    }
                // Rounded and corner meshes are mirrored on both axes relative to top-left. The
                // bottom-only border flips X only, and the right-only border reuses the
                // bottom-left rotation rule.
                case PieceSlot.BOTTOMRIGHT:
                    {
                        bool right = IsSameOwner(BoardPieceRenderer.LinkSense.RIGHT);
                        bool bottom = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM);

                        Vector3 lrot = initialLocalRot[3].eulerAngles;

                        if (!right && !bottom) // piece free
                        {
                            meshFilter.mesh = rounded;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, true);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, true);
                            meshFilter.transform.localRotation = initialLocalRot[3];
                        }
                        else if (!right && bottom) // piece bottom neighbourd
                        {
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, true);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            meshFilter.transform.localRotation = initialLocalRot[3];
                        }
                        else if (right && !bottom) // piece right neighbourd
                        {
                            meshFilter.mesh = normalBorder;
                            meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                            meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                            lrot.z = lrot.z - 90;
                            lrot.x = lrot.x + 180;
                            lrot.y = lrot.y + 180;
                            meshFilter.transform.localRotation = Quaternion.Euler(lrot);
                        }
                        else if (right && bottom) // piece right & bottom neighbourd
                        {
                            bool bottomright = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM_RIGHT);
                            if (bottomright)
                            {
                                meshFilter.mesh = normal;
                                meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, false);
                                meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, false);
                                meshFilter.transform.localRotation = initialLocalRot[3];
                            }
                            else
                            {
                                meshFilter.mesh = corner;
                                meshFilter.transform.localScale = FlipX(meshFilter.transform.localScale, true);
                                meshFilter.transform.localScale = FlipY(meshFilter.transform.localScale, true);
                                meshFilter.transform.localRotation = initialLocalRot[3];
                            }
                        }
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Sets the X scale to exactly 1 or −1 and discards its previous magnitude; e.g. (0.5, 0.5, 1)
    /// with flip true gives (−1, 0.5, 1). Y and Z are kept.
    /// </summary>
    Vector3 FlipX(Vector3 scale, bool flip)
    {
        Vector3 s = scale;
        s.x = flip ? -1 : 1;
        return s;
    }

    /// <summary>
    /// Same as FlipX but for Y; every branch of SetSlotSprite applies both, so a handled slot's X
    /// and Y scale end as ±1.
    /// </summary>
    Vector3 FlipY(Vector3 scale, bool flip)
    {
        Vector3 s = scale;
        s.y = flip ? -1 : 1;
        return s;
    }
}
