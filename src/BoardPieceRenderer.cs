/*
 * Base renderer for a board tile. InitComponent finds the owning Match3BoardPiece among the
 * parents, then waits until the piece has a board position and the board has been shown before the
 * first refresh. Each refresh reads the eight surrounding cells from the manager's board data into
 * nearPieces and then raises OnBoardPieceRendererUpdated. Subclasses override UpdateRenderer and
 * call base first, so their drawing reads fresh neighbours. Later refreshes come from the
 * border-recalculation and show-board events.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;
using System;

/// <summary>
/// Method List:
/// public Match3BoardPiece BoardPiece
/// public Match3BoardPiece[] NearPieces
/// public override void InitComponent()
/// private void OnEnable ()
/// private void OnDisable ()
/// void Match3BoardRenderer_OnBordersNeedRecalculation ()
/// void HandleOnShowBoard (float arg1, float arg2)
/// private IEnumerator UpdateRendererWhenReady()
/// public virtual void SetColor(Color _rendererColor)
/// protected virtual void UpdateRenderer() 
/// protected virtual AbstractBoardPiece GetNearPiece(LinkSense link) 
/// protected Match3BoardPiece FindNearPiece(LinkSense sense)
/// public static Vector2 GetSenseDir(LinkSense sense)
/// </summary>
public class BoardPieceRenderer : PieceRenderer
{
    /// <summary>
    /// The values double as indexes into nearPieces: sides 0 to 3 and diagonals 4 to 7, with COUNT
    /// sizing the loop.
    /// </summary>
    public enum LinkSense
    {
        LEFT = 0,
        TOP = 1,
        RIGHT = 2,
        BOTTOM = 3,
        TOP_LEFT = 4,
        TOP_RIGHT = 5,
        BOTTOM_RIGHT = 6,
        BOTTOM_LEFT = 7,
        COUNT = 8,

    }
    protected Match3BoardPiece boardPiece;
    /// <summary>
    /// A slot stays null when its cell is off the board or holds something other than a
    /// Match3BoardPiece.
    /// </summary>
    protected Match3BoardPiece[] nearPieces = new Match3BoardPiece[8];

    protected Color rendererColor;

    bool boardIsShowing;

    public Action OnBoardPieceRendererUpdated;

    public Match3BoardPiece BoardPiece
    {
        get
        {
            return boardPiece;
        }
    }

    public Match3BoardPiece[] NearPieces
    {
        get
        {
            return nearPieces;
        }
    }

    public override void InitComponent ()
	{
		boardPiece = GetComponentInParent<Match3BoardPiece> ();

        // The wait loop is polled every frame until HandleOnShowBoard sets boardIsShowing.
        StartCoroutine(UpdateRendererWhenReady());

        boardIsShowing = false;
	}

    private void OnEnable ()
    {
        // The handlers are attached only while enabled, so a disabled renderer misses both events
        // and is not refreshed.
        Match3BoardRenderer.OnBordersNeedRecalculation += Match3BoardRenderer_OnBordersNeedRecalculation;

        Match3Logic.OnShowBoard += HandleOnShowBoard;
    }

    private void OnDisable()
    {
        Match3BoardRenderer.OnBordersNeedRecalculation -= Match3BoardRenderer_OnBordersNeedRecalculation;

        Match3Logic.OnShowBoard -= HandleOnShowBoard;
    }

    void Match3BoardRenderer_OnBordersNeedRecalculation ()
    {
        UpdateRenderer ();
    }

    void HandleOnShowBoard (float arg1, float arg2)
    {
        boardIsShowing = true;

        UpdateRenderer ();
    }

	IEnumerator UpdateRendererWhenReady ()
	{
		// Row -1 and column -1 together mean the piece is not yet placed. The loop waits for both
		// a placement and the show-board event.
		while ((boardPiece.BoardPosition.col == -1 && boardPiece.BoardPosition.row == -1) || !boardIsShowing) {
			yield return null;
		}

		UpdateRenderer ();
	}

	public virtual void SetColor (Color _rendererColor)
	{
		rendererColor = _rendererColor;
	}

	protected virtual void UpdateRenderer ()
	{
		for (int i = 0; i < (int)LinkSense.COUNT; i++) {
			LinkSense sense = (LinkSense)Enum.ToObject (typeof(LinkSense), i);

			nearPieces [i] = FindNearPiece (sense);
		}

        if (OnBoardPieceRendererUpdated != null)
        {
            OnBoardPieceRendererUpdated();
        }
    }

	protected virtual AbstractBoardPiece GetNearPiece (LinkSense link)
	{
		return nearPieces [(int)link];
	}

	protected Match3BoardPiece FindNearPiece (LinkSense sense)
	{
		Match3BoardPiece nearPiece = null;

		if (boardPiece != null) {
			BoardCoord centerCoord = boardPiece.BoardPosition;
			// x holds the row and y the column, and rows grow downward since TOP is row -1.
			// Example: row 2, column 3 with TOP_RIGHT (-1, 1) gives (1, 4), which is kept only if
			// it lies within numRows and numColumns.
			Vector2 dir = new Vector2 (centerCoord.row, centerCoord.col) + GetSenseDir (sense);
			BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

			if (dir.x >= 0 && dir.x < boardData.numRows && dir.y >= 0 && dir.y < boardData.numColumns) {
				nearPiece = boardData [Mathf.FloorToInt (dir.x), Mathf.FloorToInt (dir.y)] as Match3BoardPiece;
			}
		}

		return nearPiece;
	}

	public static Vector2 GetSenseDir (LinkSense sense)
	{
		// Any other sense, COUNT included, gives (0, 0), which points back at this piece.
		Vector2 dir = (Vector2)Vector3.zero;

		if (sense == LinkSense.LEFT) {
			dir = new Vector2 (0, -1);
		} else if (sense == LinkSense.TOP_LEFT) {
			dir = new Vector2 (-1, -1);
		} else if (sense == LinkSense.TOP) {
			dir = new Vector2 (-1, 0);
		} else if (sense == LinkSense.TOP_RIGHT) {
			dir = new Vector2 (-1, 1);
		} else if (sense == LinkSense.RIGHT) {
			dir = new Vector2 (0, 1);
		} else if (sense == LinkSense.BOTTOM_RIGHT) {
			dir = new Vector2 (1, 1);
		} else if (sense == LinkSense.BOTTOM) {
			dir = new Vector2 (1, 0);
		} else if (sense == LinkSense.BOTTOM_LEFT) {
			dir = new Vector2 (1, -1);
		}
			
		return dir;
	}
}
