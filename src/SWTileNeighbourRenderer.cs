/*
 * Chooses the four corner sprites of a background tile from its neighbours, giving each corner a
 * rounded, border, plain or inner-corner sprite. Start caches the corner SpriteRenderers under the
 * BackgroundTile child, and UpdateRenderer then runs SetSlotSprite for each corner, which asks
 * IsSameOwner about the two side neighbours and, when both match, the diagonal one. IsSameOwner
 * narrows the base check to neighbours whose tile has the same tileType. Every corner reuses the
 * same four sprites, oriented with flipX, flipY and ±90 degree z rotations.
 */
using UnityEngine;

public class SWTileNeighbourRenderer : SWNeighbourRender {

	[Header("Piece Slots")]
    public Sprite rounded;
    public Sprite normalBorder;
    public Sprite normal;
    public Sprite corner;

    /// <summary>
    /// Indices 0-3 hold TopLeft, TopRight, BottomLeft and BottomRight, the order UpdateRenderer
    /// passes to SetSlotSprite.
    /// </summary>
    private SpriteRenderer[] slotsRenderer = new SpriteRenderer[4];

	override protected void Start ()
    {
        // Children are found by name: a renamed child makes FindChild return null and the
        // following GetComponent call throw. The slots are filled before base.Start() runs.
        Transform graphContainer = transform.FindChild("BackgroundTile");
        slotsRenderer[0] = graphContainer.FindChild("TopLeft").GetComponent<SpriteRenderer>();
        slotsRenderer[1] = graphContainer.FindChild("TopRight").GetComponent<SpriteRenderer>();
        slotsRenderer[2] = graphContainer.FindChild("BottomLeft").GetComponent<SpriteRenderer>();
        slotsRenderer[3] = graphContainer.FindChild("BottomRight").GetComponent<SpriteRenderer>();
        base.Start();
    }

    /// <summary>
    /// If called before Start has filled slotsRenderer, the entries are still null and
    /// SetSlotSprite skips them.
    /// </summary>
    override public void UpdateRenderer()
    {
        // Nothing changes until a board piece renderer is linked, since every neighbour check
        // reads myBoardPieceRenderer.
        if (myBoardPieceRenderer != null)
        {
            SetSlotSprite(PieceSlot.TOPLEFT, ref slotsRenderer[0]);
            SetSlotSprite(PieceSlot.TOPRIGHT, ref slotsRenderer[1]);
            SetSlotSprite(PieceSlot.BOTTOMLEFT, ref slotsRenderer[2]);
            SetSlotSprite(PieceSlot.BOTTOMRIGHT, ref slotsRenderer[3]);
        }
    }

    /// <summary>
    /// A neighbour counts only if the base check passes and the tile on that piece has this
    /// renderer's tileType; for example, a base pass with neighbour tileType 3 and own tileType 3
    /// gives true, while 3 against 1 gives false.
    /// </summary>
    override protected bool IsSameOwner(BoardPieceRenderer.LinkSense linkSense)
    {
        bool bResult = base.IsSameOwner(linkSense);

        if (bResult)
        {
            // The LinkSense value is cast to an index into NearPieces, and the tile is read only
            // after the base check has passed.
            int iType = myBoardPieceRenderer.NearPieces[(int)linkSense].Tile.tileType;

            bResult = tileType == iType;
        }

        return bResult;
    }

    /// <summary>
    /// For one corner, the two edge neighbours touching it choose the sprite: neither gives
    /// rounded, exactly one gives normalBorder, and both lead to a diagonal check choosing normal
    /// when the diagonal matches and corner when it doesn't. Every branch sets flips and rotation,
    /// so an orientation left from an earlier update doesn't carry over.
    /// </summary>
    virtual protected void SetSlotSprite(PieceSlot _type, ref SpriteRenderer spriteRenderer)
    {
        if (spriteRenderer != null)
        {
            switch (_type)
            {
                case PieceSlot.TOPLEFT:
                    {
                        // Top-left: the left and top neighbours decide the shape.
                        bool bLeft = IsSameOwner(BoardPieceRenderer.LinkSense.LEFT);
                        bool bTop = IsSameOwner(BoardPieceRenderer.LinkSense.TOP);
                        if (!bLeft && !bTop)
                        {
                            spriteRenderer.sprite = rounded;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (!bLeft && bTop)
                        {
                            // Only the top neighbour matches, so the border sprite is used
                            // unrotated.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (bLeft && !bTop)
                        {
                            // Only the left neighbour matches, so the same border sprite is turned
                            // -90 degrees on z, keeping the current x and y angles.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            Vector3 euler = spriteRenderer.transform.rotation.eulerAngles;
                            euler.z = -90;
                            spriteRenderer.transform.rotation = Quaternion.Euler(euler);
                        }
                        else if (bLeft && bTop)
                        {
                            // Both sides match; the top-left diagonal decides between the plain
                            // sprite and the inner corner, both unflipped.
                            bool bTopLeft = IsSameOwner(BoardPieceRenderer.LinkSense.TOP_LEFT);
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                            spriteRenderer.sprite = bTopLeft ? normal : corner;
                            
                        }
                        break;
                    }
                case PieceSlot.TOPRIGHT:
                    {
                        // Top-right mirrors top-left horizontally: the unrotated border and
                        // rounded cases use flipX.
                        bool bRight = IsSameOwner(BoardPieceRenderer.LinkSense.RIGHT);
                        bool bTop = IsSameOwner(BoardPieceRenderer.LinkSense.TOP);
                        if (!bRight && !bTop)
                        {
                            spriteRenderer.sprite = rounded;
                            spriteRenderer.flipX = true;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (!bRight && bTop)
                        {
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = true;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (bRight && !bTop)
                        {
                            // Only the right neighbour matches: no flip, and the same -90 degree
                            // turn as top-left's left-only case.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            Vector3 euler = spriteRenderer.transform.rotation.eulerAngles;
                            euler.z = -90;
                            spriteRenderer.transform.rotation = Quaternion.Euler(euler);
                        }
                        else if (bRight && bTop)
                        {
                            bool bTopRight = IsSameOwner(BoardPieceRenderer.LinkSense.TOP_RIGHT);
                            if (bTopRight)
                            {
                                spriteRenderer.sprite = normal;
                                spriteRenderer.flipX = false;
                                spriteRenderer.flipY = false;
                                spriteRenderer.transform.rotation = Quaternion.identity;
                            }
                            else
                            {
                                // The diagonal differs, so the corner sprite is mirrored with
                                // flipX; the plain sprite above needs no flip.
                                spriteRenderer.sprite = corner;
                                spriteRenderer.flipX = true;
                                spriteRenderer.flipY = false;
                                spriteRenderer.transform.rotation = Quaternion.identity;
                            }
                        }
                        break;
                    }
                case PieceSlot.BOTTOMLEFT:
                    {
                        // Bottom-left mirrors top-left vertically, with flipY on the rounded and
                        // corner sprites.
                        bool bLeft = IsSameOwner(BoardPieceRenderer.LinkSense.LEFT);
                        bool bBottom = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM);
                        if (!bLeft && !bBottom)
                        {
                            spriteRenderer.sprite = rounded;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = true;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (!bLeft && bBottom)
                        {
                            // Only the bottom neighbour matches: the border is drawn unflipped and
                            // unrotated, as in top-left's top-only case.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (bLeft && !bBottom)
                        {
                            // Only the left neighbour matches: the border turns +90 degrees here,
                            // the opposite of the top corners' -90.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            Vector3 euler = spriteRenderer.transform.rotation.eulerAngles;
                            euler.z = 90;
                            spriteRenderer.transform.rotation = Quaternion.Euler(euler);
                        }
                        else if (bLeft && bBottom)
                        {
                            bool bBottomLeft = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM_LEFT);
                            if (bBottomLeft)
                            {
                                spriteRenderer.sprite = normal;
                                spriteRenderer.flipX = false;
                                spriteRenderer.flipY = false;
                                spriteRenderer.transform.rotation = Quaternion.identity;
                            }
                            else
                            {
                                spriteRenderer.sprite = corner;
                                spriteRenderer.flipX = false;
                                spriteRenderer.flipY = true;
                                spriteRenderer.transform.rotation = Quaternion.identity;
                            }
                        }
                        break;
                    }
                case PieceSlot.BOTTOMRIGHT:
                    {
                        // Bottom-right mirrors on both axes: rounded and corner use flipX and
                        // flipY together.
                        bool bRight = IsSameOwner(BoardPieceRenderer.LinkSense.RIGHT);
                        bool bBottom = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM);
                        if (!bRight && !bBottom)
                        {
                            spriteRenderer.sprite = rounded;
                            spriteRenderer.flipX = true;
                            spriteRenderer.flipY = true;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (!bRight && bBottom)
                        {
                            // Only the bottom neighbour matches: flipX alone, as in top-right's
                            // top-only case.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = true;
                            spriteRenderer.flipY = false;
                            spriteRenderer.transform.rotation = Quaternion.identity;
                        }
                        else if (bRight && !bBottom)
                        {
                            // Only the right neighbour matches: +90 degrees without flips, as in
                            // bottom-left's left-only case.
                            spriteRenderer.sprite = normalBorder;
                            spriteRenderer.flipX = false;
                            spriteRenderer.flipY = false;
                            Vector3 euler = spriteRenderer.transform.rotation.eulerAngles;
                            euler.z = 90;
                            spriteRenderer.transform.rotation = Quaternion.Euler(euler);
                        }
                        else if (bRight && bBottom)
                        {
                            bool bBottomRight = IsSameOwner(BoardPieceRenderer.LinkSense.BOTTOM_RIGHT);
                            if (bBottomRight)
                            {
                                spriteRenderer.sprite = normal;
                                spriteRenderer.flipX = false;
                                spriteRenderer.flipY = false;
                                spriteRenderer.transform.rotation = Quaternion.identity;
                            }
                            else
                            {
                                spriteRenderer.sprite = corner;
                                spriteRenderer.flipX = true;
                                spriteRenderer.flipY = true;
                                spriteRenderer.transform.rotation = Quaternion.identity;
                            }
                        }
                        break;
                    }
            }
        }
    }
}
