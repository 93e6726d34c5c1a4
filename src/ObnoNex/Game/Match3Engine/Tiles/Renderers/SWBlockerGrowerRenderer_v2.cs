/*
 * Draws a growing blocker tile as one connected shape. Each renderer checks the eight board cells
 * around its tile, notes which hold a tile of the same type, and shows a sprite object from five
 * inspector-assigned groups that fits that shape. Start subscribes to static tile-created and
 * tile-destroyed events and, one frame later, does the first redraw, which also asks each matching
 * neighbour's renderer to redraw once. Until one more frame has passed, redraws pick grow
 * variants; after that they pick idle ones. Some shapes switch sprites through timed callbacks,
 * and a redraw counter voids any such callback that a later redraw has overtaken.
 */
namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
    using System.Collections.Generic;
    using ElmeNex.Core.Utils;
    using UnityEngine;
    using ObnoNex.Utils;

    /// <summary>
    /// ownerTile is inherited rather than declared here. While it is null, UpdateRenderer does
    /// nothing and both event handlers return early.
    /// </summary>
    public class SWBlockerGrowerRenderer_v2 : SWNormalRenderer
    {
        /// <summary>
        /// In most cases the branches choose groups like this: alone when no horizontal neighbour
        /// matches, left when only the right side matches, right when only the left side matches,
        /// and center or inside when both sides match. A missing lower diagonal next to a bottom
        /// match can switch to a center corner sprite instead.
        /// </summary>
        public PieceParts alone;
        public PieceParts left;
        public PieceParts right;
        public CenterPieceParts center;
        public InsidePieceParts inside;

        /// <summary>
        /// False until two frames after Start. While it is false, every branch that checks it shows
        /// a grow variant; after that, the idle one.
        /// </summary>
        private bool initiated;

        /// <summary>
        /// Incremented on each redraw that has an owner tile. Timed callbacks capture it and act
        /// only if it is unchanged when they fire.
        /// </summary>
        private int redrawVersion;

        protected override void Start()
        {
            base.Start();

            // The events are static, so these handlers stay attached until the owner tile's own
            // destroy event removes them.
            Match3TurnDirector.OnTileCreated += Match3TurnDirector_OnTileCreated;
            Match3TurnDirector.OnAnyTileDestroyed += Match3TurnDirector_OnAnyTileDestroyed;

            // The first redraw waits one frame and initiated waits one more. So this redraw, and
            // any event-driven redraw that happens in between, chooses grow variants.
            Singleton<RenneZoUtils>.Instance.DoAfterFrames(1, () =>
            {
                // Passes updateOthers as true, so matching neighbours redraw as well. This is the
                // only call in the class that does so.
                this.UpdateRenderer();

                Singleton<RenneZoUtils>.Instance.DoAfterFrames(1, () =>
                {
                    initiated = true;
                });
            });
        }

        private void UpdateRenderer(bool updateOthers = true)
        {
            // Each flag becomes true only when that neighbour cell exists, holds a tile, and that
            // tile's tileType equals this tile's. Otherwise it stays false.
            bool existsOnLeft = false; // "0-1"
            bool existsOnRight = false; // "0+1"
            bool existsOnTop = false; // "-1"
            bool existsOnBottom = false; // "+1"

            bool existsOnTopLeft = false; // "-1-1"
            bool existsOnTopRight = false; // "-1+1"
            bool existsOnBottomLeft = false; // "+1-1"
            bool existsOnBottomRight = false; // "+1+1"

            // Collects every matching neighbour, orthogonal and diagonal, so their renderers can
            // be refreshed once this one has picked its shape.
            List<AbstractTile> listToRenderOthers = new List<AbstractTile>();
            if (this.ownerTile != null)
            {
                // Bumped before any timed callback below is scheduled. Callbacks from this pass
                // carry the new value, and those from earlier passes are voided.
                redrawVersion++;
                var thisBoardPiece = this.ownerTile.BoardPiece as Match3BoardPiece;
                AbstractTile thisTile = thisBoardPiece.Tile;

                if (thisBoardPiece.Left != null && thisBoardPiece.Left.Tile != null)
                {
                    var tile = thisBoardPiece.Left.Tile;
                    existsOnLeft = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnLeft)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }
                if (thisBoardPiece.Right != null && thisBoardPiece.Right.Tile != null)
                {
                    var tile = thisBoardPiece.Right.Tile;
                    existsOnRight = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnRight)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }
                if (thisBoardPiece.Top != null && thisBoardPiece.Top.Tile != null)
                {
                    var tile = thisBoardPiece.Top.Tile;
                    existsOnTop = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnTop)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }
                if (thisBoardPiece.Bottom != null && thisBoardPiece.Bottom.Tile != null)
                {
                    var tile = thisBoardPiece.Bottom.Tile;
                    existsOnBottom = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnBottom)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }

                if (thisBoardPiece.TopLeft != null && thisBoardPiece.TopLeft.Tile != null)
                {
                    var tile = thisBoardPiece.TopLeft.Tile;
                    existsOnTopLeft = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnTopLeft)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }
                if (thisBoardPiece.TopRight != null && thisBoardPiece.TopRight.Tile != null)
                {
                    var tile = thisBoardPiece.TopRight.Tile;
                    existsOnTopRight = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnTopRight)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }
                if (thisBoardPiece.BottomLeft != null && thisBoardPiece.BottomLeft.Tile != null)
                {
                    var tile = thisBoardPiece.BottomLeft.Tile;
                    existsOnBottomLeft = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnBottomLeft)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }
                if (thisBoardPiece.BottomRight != null && thisBoardPiece.BottomRight.Tile != null)
                {
                    var tile = thisBoardPiece.BottomRight.Tile;
                    existsOnBottomRight = tile.tileType.Equals(thisTile.tileType);
                    if (existsOnBottomRight)
                    {
                        listToRenderOthers.Add(tile);
                    }
                }

                // The chain is chosen from the four orthogonal flags. The bottom diagonals only
                // pick between variants once a bottom neighbour matches, and the top diagonals are
                // collected for the neighbour refresh without changing the sprite.
                if (!existsOnLeft && !existsOnRight && !existsOnBottom && !existsOnTop)
                {
                    DeactiveAll();
                    if (initiated) alone.idle.SetActive(true);
                    else alone.grow.SetActive(true);
                }
                else if (existsOnLeft && !existsOnRight && !existsOnBottom && !existsOnTop) // "-..-..-"
                {
                    DeactiveAll();
                    if (initiated) right.idle.SetActive(true);
                    else right.grow.SetActive(true);
                }
                else if (existsOnLeft && !existsOnRight && existsOnBottom && !existsOnTop) // "-..||"
                {
                    // Left and bottom match. If bottom-left also matches, the right group's vertex
                    // sprite is used; if not, a center corner sprite is used. Once initiated, the
                    // switch goes through the timed helpers, with no delay for the center sprite
                    // and one second for the right one.
                    if (!existsOnBottomLeft)
                    {
                        if (initiated)
                        {
                            // Clearing every group except center leaves the current center sprite
                            // visible until DelayActive clears center and shows the new one.
                            DeactiveAllWithout(center);
                            DelayActive(center.down_vertex_Right_idle_2, center);
                        }
                        else
                        {
                            DeactiveAll();
                            center.down_vertex_Right_grow_2.SetActive(true);
                        }
                    }
                    else if (existsOnBottomLeft)
                    {
                        if (initiated)
                        {
                            // For one second every group keeps what it showed. Then the other
                            // groups are cleared and the right group is reduced to idle_vertex.
                            // The two callbacks touch different groups, so the order in which they
                            // fire does not matter.
                            DeactiveAllWithout(right, 1f);
                            DelayActive(right.idle_vertex, right, 1f);
                        }
                        else
                        {
                            DeactiveAll();
                            right.grow_vertex.SetActive(true);
                        }
                    }
                }
                else if (existsOnLeft && !existsOnRight && !existsOnBottom && existsOnTop) // "|..-..-"
                {
                    DeactiveAll();
                    if (initiated) right.idle.SetActive(true);
                    else right.grow.SetActive(true);
                }
                else if (existsOnLeft && !existsOnRight && existsOnBottom && existsOnTop) // "|\..-..-
                {
                    DeactiveAll();
                    if (initiated) right.idle_vertex.SetActive(true);
                    else right.grow_vertex.SetActive(true);
                }
                else if (existsOnLeft && existsOnRight && !existsOnBottom && existsOnTop) // "|\/-..-..-\/|"
                {
                    DeactiveAll();
                    if (initiated) center.idle_vertex.SetActive(true);
                    else center.grow_vertex.SetActive(true);
                }
                else if (existsOnLeft && existsOnRight && existsOnBottom && !existsOnTop) //  "-.vv.-"
                {
                    // Left, right and bottom match, and the four sub-branches cover every pair of
                    // lower diagonals. For example, bottom-left matching without bottom-right
                    // gives down_Right, and both matching gives the plain center sprite.
                    if (existsOnBottomLeft && !existsOnBottomRight)
                    {
                        DeactiveAll();
                        if (initiated) center.down_Right.SetActive(true);
                        else center.down_Grow_Right.SetActive(true);
                    }
                    else if (!existsOnBottomLeft && existsOnBottomRight)
                    {
                        DeactiveAll();
                        if (initiated) center.down_Left.SetActive(true);
                        else center.down_Grow_Left.SetActive(true);
                    }
                    else if (!existsOnBottomLeft && !existsOnBottomRight)
                    {
                        DeactiveAll();
                        if (initiated) center.down_TwoSides.SetActive(true);
                        else center.down_Grow_TwoSides.SetActive(true);
                    }
                    else if (existsOnBottomLeft && existsOnBottomRight)
                    {
                        DeactiveAll();
                        if (initiated) center.idle.SetActive(true);
                        else center.grow.SetActive(true);
                    }
                }
                else if (existsOnLeft && existsOnRight && !existsOnBottom && !existsOnTop) // "-..-"
                {
                    DeactiveAll();
                    if (initiated) center.idle_vertex.SetActive(true);
                    else center.grow_vertex.SetActive(true);
                }
                else if (!existsOnLeft && existsOnRight && !existsOnBottom && !existsOnTop) // "|"
                {
                    DeactiveAll();
                    if (initiated) left.idle.SetActive(true);
                    else left.grow.SetActive(true);
                }
                else if (!existsOnLeft && existsOnRight && existsOnBottom && !existsOnTop) // "|"
                {
                    // This mirrors the left-and-bottom case, with the bottom-right diagonal
                    // deciding between the left group's vertex sprite and the center corner
                    // sprite. Both initiated paths here use a one-second delay.
                    if (!existsOnBottomRight)
                    {
                        if (initiated)
                        {
                            DeactiveAllWithout(center, 1f);
                            DelayActive(center.down_vertex_Left_idle_2, center, 1f);
                        }
                        else
                        {
                            DeactiveAll();
                            center.down_vertex_Left_grow_2.SetActive(true);
                        }
                    }
                    else if (existsOnBottomRight)
                    {
                        if (initiated)
                        {
                            DeactiveAllWithout(left, 1f);
                            DelayActive(left.idle_vertex, left, 1f);
                        }
                        else
                        {
                            DeactiveAll();
                            left.grow_vertex.SetActive(true);
                        }
                    }
                }
                else if (!existsOnLeft && existsOnRight && !existsOnBottom && existsOnTop) // "|"
                {
                    DeactiveAll();
                    if (initiated) left.idle.SetActive(true);
                    else left.grow.SetActive(true);
                }
                else if (!existsOnLeft && existsOnRight && existsOnBottom && existsOnTop) // "|"
                {
                    // Right, top and bottom match. The same diagonal choice applies, but the
                    // sprite switches at once, without timed callbacks.
                    if (existsOnBottomRight)
                    {
                        DeactiveAll();
                        if (initiated) left.idle_vertex.SetActive(true);
                        else left.grow_vertex.SetActive(true);
                    }
                    else
                    {
                        DeactiveAll();
                        if (initiated) center.down_vertex_Left_idle_2.SetActive(true);
                        else center.down_vertex_Left_grow_2.SetActive(true);
                    }
                }
                else if (existsOnLeft && existsOnRight && existsOnBottom && existsOnTop)// "-vv-"
                {
                    // All four sides match. The sprite comes from the lower diagonals without
                    // checking initiated, so this shape has no grow variant. When both diagonals
                    // match, it uses center.idle.
                    if (!existsOnBottomLeft && existsOnBottomRight)
                    {
                        DeactiveAll();
                        inside.idle_Down_Left.SetActive(true);
                    }
                    else if (existsOnBottomLeft && !existsOnBottomRight)
                    {
                        DeactiveAll();
                        inside.idle_Down_Right.SetActive(true);
                    }
                    else if (existsOnBottomLeft && existsOnBottomRight)
                    {
                        DeactiveAll();
                        center.idle.SetActive(true);
                    }
                    else
                    {
                        DeactiveAll();
                        inside.idle_Down_TwoSides.SetActive(true);
                    }
                }
                else if (!existsOnLeft && !existsOnRight && existsOnBottom && !existsOnTop)
                {
                    // Only a bottom match: once initiated, the alone group's vertex sprite appears
                    // after a one-second delay.
                    if (initiated)
                    {
                        DeactiveAllWithout(alone, 1f);
                        DelayActive(alone.idle_vertex, alone, 1f);
                    }
                    else
                    {
                        DeactiveAll();
                        alone.grow_vertex.SetActive(true);
                    }
                }
                else if (!existsOnLeft && !existsOnRight && existsOnBottom && existsOnTop)
                {
                    // Handled the same way as a lone bottom match; the extra top match changes
                    // nothing here.
                    if (initiated)
                    {
                        DeactiveAllWithout(alone, 1f);
                        DelayActive(alone.idle_vertex, alone, 1f);
                    }
                    else
                    {
                        DeactiveAll();
                        alone.grow_vertex.SetActive(true);
                    }
                }
                else if (!existsOnLeft && !existsOnRight && !existsOnBottom && existsOnTop) // "|.|"
                {
                    DeactiveAll();
                    if (initiated) alone.idle.SetActive(true);
                    else alone.grow.SetActive(true);
                }
                else
                {
                    DeactiveAll();
                    alone.idle.SetActive(true);
                }

                // Depth follows the board row: row 3 gives z = 0.3 and row 7 gives z = 0.7, so
                // each row sits on its own z plane.
                float newZ = this.ownerTile.BoardPiece.BoardPosition.row;
                Vector3 newPos = this.transform.position;
                newPos.z = newZ * 0.1f;
                this.transform.position = newPos;

                // Neighbours redraw with updateOthers false, so the refresh reaches only one step
                // out and two matching tiles cannot keep redrawing each other.
                if (updateOthers)
                {
                    foreach (var item in listToRenderOthers)
                    {
                        // Only neighbours that carry this renderer type under their tile are
                        // refreshed; any others are skipped.
                        SWBlockerGrowerRenderer_v2 others = item.GetComponentInChildren<SWBlockerGrowerRenderer_v2>();
                        if (others != null)
                        {
                            // Each neighbour bumps its own redrawVersion, which voids its pending
                            // timed callbacks, and chooses grow or idle by its own initiated flag.
                            others.UpdateRenderer(false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the given delay. It first clears the whole group and then shows the one
        /// chosen object. If the object has been destroyed in the meantime, or a newer redraw has
        /// run, the whole step is skipped and the group is left unchanged.
        /// </summary>
        private void DelayActive(GameObject go, GrowerParts parts, float time = 0)
        {
            // Captured when scheduled, which within UpdateRenderer is after the increment. The
            // check fails only if another redraw starts before the delay ends.
            int version = redrawVersion;
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(time, () => {
                if (go != null && version == redrawVersion) 
                {
                    parts.EnableAll(false);
                    go.SetActive(true);
                }
            });
        }

        /// <summary>
        /// Clears every group except the one passed in, after the given delay, unless a newer
        /// redraw has run by then. The groups do not
        /// override Equals, so the check compares references and is true only for the same field
        /// instance.
        /// </summary>
        private void DeactiveAllWithout(GrowerParts noDeactive, float time = 0)
        {
            int version = redrawVersion;
            Singleton<RenneZoUtils>.Instance.DoAfterSeconds(time, () => {
                if (noDeactive != null && version == redrawVersion)
                {
                    if (!noDeactive.Equals(alone)) alone.EnableAll(false);
                    if (!noDeactive.Equals(left)) left.EnableAll(false);
                    if (!noDeactive.Equals(right)) right.EnableAll(false);
                    if (!noDeactive.Equals(center)) center.EnableAll(false);
                    if (!noDeactive.Equals(inside)) inside.EnableAll(false);
                }
            });
        }

        /// <summary>
        /// Runs at once, unlike DeactiveAllWithout. Stale timed callbacks cannot re-show anything
        /// afterwards, because the version bump at the start of the redraw has voided them.
        /// </summary>
        private void DeactiveAll()
        {
            alone.EnableAll(false);
            left.EnableAll(false);
            right.EnableAll(false);
            center.EnableAll(false);
            inside.EnableAll(false);
        }

        /// <summary>
        /// Returns this tile's (col, row) minus the other piece's. With this tile at col 2, row 5
        /// and the other at col 3, row 4, the result is (-1, 1).
        /// </summary>
        private Vector2 GetDistance(AbstractBoardPiece piece)
        {
            var otherBoardPiece = piece.BoardPosition;
            var thisBoardPiece = ownerTile.BoardPiece.BoardPosition;
            return new Vector2(thisBoardPiece.col, thisBoardPiece.row) - new Vector2(otherBoardPiece.col, otherBoardPiece.row);
        }

        private void Match3TurnDirector_OnTileCreated(AbstractTile obj)
        {
            // The this != null check uses Unity's overloaded equality, which treats a destroyed
            // component as null, so a renderer whose object was destroyed ignores the event.
            if (this != null && ownerTile != null)
            {
                // Only a new tile of the same type triggers a redraw, and that redraw does not ask
                // neighbours to redraw.
                if (obj.tileType == ownerTile.tileType) UpdateRenderer(false);
            }
        }

        void Match3TurnDirector_OnAnyTileDestroyed(AbstractTile tile)
        {
            if (ownerTile != null)
            {
                // When its own tile is destroyed, the renderer detaches from both static events so
                // they stop calling into it.
                if (tile == ownerTile)
                {
                    Match3TurnDirector.OnTileCreated -= Match3TurnDirector_OnTileCreated;
                    Match3TurnDirector.OnAnyTileDestroyed -= Match3TurnDirector_OnAnyTileDestroyed;
                }
                else
                {
                    // Any other destroyed tile of the same type triggers a self-only redraw, which
                    // reads the board as it stands at that moment.
                    if (tile.GetTileType() == ownerTile.tileType)
                        UpdateRenderer(false);
                }
            }
        }

        /// <summary>
        /// Common base for the sprite groups, so DelayActive and DeactiveAllWithout can take any of
        /// them.
        /// </summary>
        public abstract class GrowerParts
        {
            public abstract void EnableAll(bool enabled);
        }

        /// <summary>
        /// Serializable so the inspector can assign the slots. EnableAll skips unassigned slots, so
        /// a group may leave some empty.
        /// </summary>
        [System.Serializable]
        public class PieceParts : GrowerParts
        {
            public GameObject idle;
            public GameObject grow;
            public GameObject idle_vertex;
            public GameObject grow_vertex;

            public override void EnableAll(bool enabled)
            {
                if (idle != null) idle.SetActive(enabled);
                if (grow != null) grow.SetActive(enabled);
                if (idle_vertex != null) idle_vertex.SetActive(enabled);
                if (grow_vertex != null) grow_vertex.SetActive(enabled);
            }
        }

        /// <summary>
        /// Holds the sprites for the shape where all four sides match; which one shows depends on
        /// the lower diagonals.
        /// </summary>
        [System.Serializable]
        public class InsidePieceParts : GrowerParts
        {
            public GameObject idle;
            public GameObject idle_Down;
            public GameObject idle_Down_Left;
            public GameObject idle_Down_Right;
            public GameObject idle_Down_TwoSides;

            public override void EnableAll(bool enabled)
            {
                if (idle != null) idle.SetActive(enabled);
                if (idle_Down != null) idle_Down.SetActive(enabled);
                if (idle_Down_Left != null) idle_Down_Left.SetActive(enabled);
                if (idle_Down_Right != null) idle_Down_Right.SetActive(enabled);
                if (idle_Down_TwoSides != null) idle_Down_TwoSides.SetActive(enabled);
            }
        }

        /// <summary>
        /// Holds the sprites for shapes joined on both sides. It also holds the corner sprites used
        /// when one horizontal match and a bottom match lack the diagonal cell between them.
        /// </summary>
        [System.Serializable]
        public class CenterPieceParts : GrowerParts
        {
            public GameObject idle;
            public GameObject grow;
            public GameObject idle_vertex;
            public GameObject grow_vertex;
            public GameObject down_Left;
            public GameObject down_Grow_Left;
            public GameObject down_Right;
            public GameObject down_Grow_Right;
            public GameObject down_TwoSides;
            public GameObject down_Grow_TwoSides;
            public GameObject down_vertex_Left_idle_2;
            public GameObject down_vertex_Left_grow_2;
            public GameObject down_vertex_Right_idle_2;
            public GameObject down_vertex_Right_grow_2;

            public override void EnableAll(bool enabled)
            {
                if (idle != null) idle.SetActive(enabled);
                if (grow != null) grow.SetActive(enabled);
                if (idle_vertex != null) idle_vertex.SetActive(enabled);
                if (grow_vertex != null) grow_vertex.SetActive(enabled);
                if (down_Left != null) down_Left.SetActive(enabled);
                if (down_Grow_Left != null) down_Grow_Left.SetActive(enabled);
                if (down_Right != null) down_Right.SetActive(enabled);
                if (down_Grow_Right != null) down_Grow_Right.SetActive(enabled);
                if (down_TwoSides != null) down_TwoSides.SetActive(enabled);
                if (down_Grow_TwoSides != null) down_Grow_TwoSides.SetActive(enabled);
                if (down_vertex_Left_idle_2 != null) down_vertex_Left_idle_2.SetActive(enabled);
                if (down_vertex_Left_grow_2 != null) down_vertex_Left_grow_2.SetActive(enabled);
                if (down_vertex_Right_idle_2 != null) down_vertex_Right_idle_2.SetActive(enabled);
                if (down_vertex_Right_grow_2 != null) down_vertex_Right_grow_2.SetActive(enabled);
            }
        }
    }
}
