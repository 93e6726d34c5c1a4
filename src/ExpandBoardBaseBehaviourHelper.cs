/*
 * Opens a board area zone by zone for its own BaseBehaviour. When the board is shown, every
 * ExpandableBoardPiece on it is cached and marked empty. Each later extend request awakens the
 * pieces inside the first remaining zone and drops that zone. Once no zones remain, the owning
 * behaviour is disabled. Awakening a zone is followed by a border recalculation event and a
 * stable-board check.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex;
using ElmeNex.Core.Utils;

[RequireComponent(typeof(BaseBehaviour))]
public class ExpandBoardBaseBehaviourHelper:AbstractBaseBehaviourHelper
{
	//if this list of zones is empty, board is already open
	[HideInInspector]
	public List<FilterInZone> zonesToExpand;

	//cached pieces
	List<ExpandableBoardPiece> expandablePieces;

	protected override void Awake ()
	{
		base.Awake ();
		expandablePieces = new List<ExpandableBoardPiece>();
		Match3Logic.OnShowBoard+=HandleOnShowBoard;
		BaseBehaviour.OnExtendBoardNeeded+=HandleOnExtendBoardNeeded;
	}

	void OnDestroy ()
	{
		Match3Logic.OnShowBoard-=HandleOnShowBoard;
		BaseBehaviour.OnExtendBoardNeeded-=HandleOnExtendBoardNeeded;
	}

	void HandleOnShowBoard (float arg1, float arg2)
	{
		GetAllExpandablePieces ();
	}


	void HandleOnExtendBoardNeeded (BaseBehaviour _baseBehaviour)
	{
		// The extend event is static and shared by all BaseBehaviours, so only requests from the
		// behaviour this helper serves are handled.
		if( baseBehaviour==_baseBehaviour )
		{
			ExpandBoardArea();
		}
	}

	//logic
	void ExpandBoardArea()
	{
		if( zonesToExpand.Count==0 )
		{
			return;
		}
		FilterInZone firstZone = zonesToExpand[0];
		BoardData board = Singleton<Match3Manager>.Instance.boardData;

		List<ExpandableBoardPiece> zoneToAwake = new List<ExpandableBoardPiece>();
		// Zone bounds are inclusive: a zone with rows 2..3 and columns 0..1 checks four cells.
		for( int r = firstZone.rangeOriginRow ; r <= firstZone.rangeEndRow ; r++ )
		{
			for( int c = firstZone.rangeOriginCol ; c <= firstZone.rangeEndCol ; c++ )
			{
				if( board[r,c]!=null && board[r,c] is ExpandableBoardPiece )
				{
					zoneToAwake.Add( board[r,c] as ExpandableBoardPiece );
				}
			}
		}
		// The zone is removed before its pieces are awakened, so each request consumes one zone in
		// list order.
		zonesToExpand.RemoveAt(0);
		AwakeExpandablePiecesZone(zoneToAwake);
		if( zonesToExpand.Count==0 )
		{
			baseBehaviour.DisableBehaviour();
		}
	}

	void GetAllExpandablePieces()
	{
		BoardData board = Singleton<Match3Manager>.Instance.boardData;
		expandablePieces.Clear();
		for( int r = 0 ; r < board.numRows ; r++ )
		{
			for( int c = 0 ; c < board.numColumns ; c++ )
			{
				if( board[r,c]!=null &&  board[r,c] is ExpandableBoardPiece )
				{
					// Pieces start out empty here and only become non-empty when their zone is
					// awakened.
					board[r,c].IsEmpty=true;
					expandablePieces.Add(board[r,c] as ExpandableBoardPiece);
				}
			}
		}
	}

	void AwakeExpandablePiecesZone(List<ExpandableBoardPiece> expandablePiecesGroup)
	{
		foreach( ExpandableBoardPiece expPiece in expandablePiecesGroup )
		{
			expPiece.AwakeBoardPiece();
			expPiece.IsEmpty=false;
		}
		Match3BoardRenderer.LaunchEventBordersNeedRecalculation();
		Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
	}
}
