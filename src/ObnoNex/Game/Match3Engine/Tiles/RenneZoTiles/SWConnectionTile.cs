/*
 * Tracks groups of touching connection tiles on the match-3 board and draws the links between
 * them. GetNearConnectionTiles flood-fills outward through each tile's eight neighbours, draws a
 * renderer link toward every valid neighbour and returns the whole visited group. Each tile
 * remembers its previous connected state, so the connect sound, the animation and
 * OnConnected/OnDisconnected fire only when that state flips. Links are cleared when this tile
 * starts a user swap, or when its board piece is about to change or has changed, so a later
 * GetNearConnectionTiles call must redraw them. The static OnCreated and OnDestroyed events let
 * outside code track live tiles.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
{
public class SWConnectionTile : SWNormalTile
{
    #region MEMBERS
    /// <summary>
    /// Eight neighbour directions, numbered clockwise from Left. Count is the loop bound in
    /// GetNearConnectionTiles, and each value is also the index handed to the renderer's
    /// EnableConnection.
    /// </summary>
    public enum Sense
    {
        Left = 0,
        TopLeft = 1,
        Top = 2,
        TopRight = 3,
        Right = 4,
        BottomRight = 5,
        Bottom = 6,
        BottomLeft = 7,
        Count = 8
    };

    /// <summary>
    /// Raised at the end of InitComponent and OnDestroy for every instance, so listeners can follow
    /// all live connection tiles.
    /// </summary>
    public static event System.Action<SWConnectionTile> OnCreated;
    public static event System.Action<SWConnectionTile> OnDestroyed;
    public event System.Action OnConnected;
    public event System.Action OnDisconnected;
    
    private ObnoNex.Game.Match3Engine.Tiles.Renderers.SWConnectionRenderer coinTileRenderer;

    /// <summary>
    /// Whether the last GetNearConnectionTiles call found at least one valid direct neighbour; it
    /// says nothing about the size of the group.
    /// </summary>
    private bool connected;
    private const string connectedAudioEvent = "Board_Effect_CoinConnect";
    #endregion

    #region GETTERS_AND_SETTERS
    public ObnoNex.Game.Match3Engine.Tiles.Renderers.SWConnectionRenderer Renderer
    {
        get
        {
            return coinTileRenderer;
        }
    }

    public bool IsConnected
    {
        get
        {
            return connected;
        }
    }

    /// <summary>
    /// Board coordinates with x as the column and y as the row.
    /// </summary>
    public Vector2 LogicPos
    {
        get
        {
            return new Vector2(BoardPiece.BoardPosition.col, BoardPiece.BoardPosition.row);
        }
    }
    #endregion

    #region INITIALIZERS_AND_DESTROYERS
    override public void InitComponent() 
    {
        base.InitComponent();
        // The renderer must sit on this object or on a child. Clearing its links here means a new
        // tile shows none until the first GetNearConnectionTiles call.
        coinTileRenderer = transform.GetComponentInChildren<ObnoNex.Game.Match3Engine.Tiles.Renderers.SWConnectionRenderer>();
        coinTileRenderer.ResetConnections();
                                  
        // These events are static and keep a reference to this instance until OnDestroy removes
        // the handlers; without that removal, a destroyed tile would still be called.
        AbstractTile.OnGlobalBoardPieceWillChange += AbstractTile_OnGlobalBoardPieceWillChange;
        AbstractTile.OnGlobalBoardPieceChanged += AbstractTile_OnGlobalBoardPieceChanged;
        BoardAnimations.OnUserStartedTilesSwitch += BoardAnimations_OnUserStartedTilesSwitch;

        if(OnCreated != null)
            OnCreated(this);
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();
        AbstractTile.OnGlobalBoardPieceWillChange -= AbstractTile_OnGlobalBoardPieceWillChange;
        AbstractTile.OnGlobalBoardPieceChanged -= AbstractTile_OnGlobalBoardPieceChanged;
        BoardAnimations.OnUserStartedTilesSwitch -= BoardAnimations_OnUserStartedTilesSwitch;

        if(OnDestroyed != null)
            OnDestroyed(this);
    }
    #endregion

    /// <summary>
    /// This tile may be either of the two swapped tiles, so both are checked; every other tile
    /// ignores the call.
    /// </summary>
    private void BoardAnimations_OnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
    {
        if(IsValid(arg1))
        {
            SWConnectionTile tile = (arg1 as SWConnectionTile);
            if(tile == this)
            {
                coinTileRenderer.ResetConnections();
            }
        }
        if(IsValid(arg2))
        {
            SWConnectionTile tile = (arg2 as SWConnectionTile);
            if(tile == this)
            {
                coinTileRenderer.ResetConnections();
            }
        }
    }

    /// <summary>
    /// This static event is raised for every tile, so each connection tile checks that the tile is
    /// itself before clearing its links.
    /// </summary>
    private void AbstractTile_OnGlobalBoardPieceWillChange(AbstractTile arg)
    {
        if(IsValid(arg))
        {
            SWConnectionTile tile = (arg as SWConnectionTile);
            if(tile == this)
            {
                coinTileRenderer.ResetConnections();
            }
        }
    }

    /// <summary>
    /// Applies the same check to the completed change; links stay cleared until the next
    /// GetNearConnectionTiles call.
    /// </summary>
    private void AbstractTile_OnGlobalBoardPieceChanged(AbstractTile arg1)
    {
        if(IsValid(arg1))
        {
            SWConnectionTile tile = (arg1 as SWConnectionTile);
            if(tile == this)
            {
                coinTileRenderer.ResetConnections();
            }
        }
    }
    /// <summary>
    /// Connected value from the previous GetNearConnectionTiles call. It starts false, so the first
    /// call that finds a neighbour raises OnConnected.
    /// </summary>
    bool lastConnected = false;
    #region PUBLIC_METHODS
    /// <summary>
    /// Recursive flood fill. The caller's list is copied, not changed, and holds the tiles already
    /// visited. A neighbour already in the list still gets its link drawn but is not visited again,
    /// which ends the recursion on cycles. Example with A, B and C in a row: A starts with [A] and
    /// recurses into B with [A]; B skips A and recurses into C with [A,B]; C returns [A,B,C], which
    /// is merged back, so A returns [A,B,C].
    /// </summary>
    public List<SWConnectionTile> GetNearConnectionTiles(bool allowDiagonals, List<SWConnectionTile> currentList = null)
    {
        // Init list
        List<SWConnectionTile> nearList = (currentList == null) ? new List<SWConnectionTile>() : new List<SWConnectionTile>(currentList);
        nearList.Add(this);
        
        // Reset before scanning, so a tile whose neighbours have all gone ends up false and raises
        // OnDisconnected below.
        connected = false;
        for(int i = 0 ; i < (int)Sense.Count ; i++)
        {    
            Match3BoardPiece neighbor = GetNearBoardPiece((Sense)i, allowDiagonals);
            // With the base IsValid, this test ensures the neighbour's tile is a connection tile
            // before the cast below.
            if(neighbor != null && neighbor.Tile != null && neighbor.Tile.BoardPiece != null && IsValid(neighbor.Tile))
            {
                SWConnectionTile nearTile = neighbor.Tile as SWConnectionTile;
                connected = true;
                coinTileRenderer.EnableConnection((Sense)i, nearTile.Renderer, true);

                // The recursive call works on its own copy of the list, so the tiles it found must
                // be merged back here without duplicates.
                if(nearList.Contains(nearTile) == false)
                {
                    List<SWConnectionTile> newList = nearTile.GetNearConnectionTiles(allowDiagonals, nearList);
                    foreach(SWConnectionTile tile in newList)
                        if(nearList.Contains(tile) == false)
                            nearList.Add(tile);
                }
                
            }
        }
        // Fires only when the state differs from the previous call, not on every scan.
        if (!connected.Equals(lastConnected) )
        {
            if (connected)
            {
                RaiseOnConnected();
            }
            else
            {
                RaiseOnDisconnected();
            }
        }
        lastConnected = connected;
        return nearList;
    }

    /// <summary>
    /// The base test checks only the type; subclasses can override it to narrow which tiles link
    /// up.
    /// </summary>
    virtual protected bool IsValid(AbstractTile tile)
    {
        bool isValid = tile is SWConnectionTile;
        return isValid;
    }

    public virtual void RaiseOnConnected()
    {
        AudioEventsBroadcaster.SendAudioEvent(connectedAudioEvent, MasterSoundManager.EventOption.PLAY);
        coinTileRenderer.DoConnectAnim();

        if(OnConnected != null)
            OnConnected();
    }

    public virtual void RaiseOnDisconnected()
    {
        coinTileRenderer.DoDisconnectAnim();

        if(OnDisconnected != null)
            OnDisconnected();
    }

    #endregion

    #region PRIVATE_METHODS
    /// <summary>
    /// Finds this tile's slot in the manager's board grid, indexed [row, col], and returns the
    /// neighbour in the given direction. Returns null when the tile has no board piece, the slot is
    /// missing or empty, or the direction is diagonal while diagonals are off.
    /// </summary>
    private Match3BoardPiece GetNearBoardPiece(Sense sense, bool allowDiagonals)
    {
        Match3BoardPiece result = null;
        
        if(this.BoardPiece != null)
        {
            Match3BoardPiece piece = Match3Manager.Instance.boardData[this.BoardPiece.BoardPosition.row, this.BoardPiece.BoardPosition.col] as Match3BoardPiece;
            if(piece != null && piece.IsEmpty == false)
            {
                switch(sense)
                {
                    case Sense.Left:
                        result = piece.Left;
                        break;
                    case Sense.TopLeft:
                        result = allowDiagonals ? piece.TopLeft : null;
                        break;
                    case Sense.Top:
                        result = piece.Top;
                        break;
                    case Sense.TopRight:
                        result = allowDiagonals ? piece.TopRight : null;
                        break;
                    case Sense.Right:
                        result = piece.Right;
                        break;
                    case Sense.BottomRight:
                        result = allowDiagonals ? piece.BottomRight : null;
                        break;
                    case Sense.Bottom:
                        result =  piece.Bottom;
                        break;
                    case Sense.BottomLeft:
                        result = allowDiagonals ? piece.BottomLeft : null;
                        break;
                }
            }
        }
        
        return result;
    }
    #endregion
}
 }//end namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
