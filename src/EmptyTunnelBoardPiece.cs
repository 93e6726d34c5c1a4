/*
 * Turns a vertical run of tunnel pieces into a gated passage that tiles cross in batches. After
 * OnShowBoard, the topmost piece becomes the leader. It finds the first non-tunnel piece below
 * (the tail) and the group of tunnel pieces, and only its handlers change gate state. When the
 * tail is empty or its tile moves, the leader opens every group piece and lets as many tiles leave
 * it as there are free slots below. It shuts its own gate once that many have passed, and the rest
 * once the last recorded tile clears the bottom tunnel piece.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Collections;
using ObnoNex.Utils;

public class EmptyTunnelBoardPiece : Match3BoardPiece {

	
	[Space(5),Header("EmptyTunelBoardPiece properties")]
	public bool spawnMask = true;
	/// <summary>
	/// Mask instance created by SpawnMask; it is placed beside the piece under the same parent, not
	/// as its child.
	/// </summary>
	protected Transform maskTransform;
	protected string prefabSpawnMaskPath = "Match3Engine/Board/BoardPieces/TileSpawnerMask";
	/// <summary>
	/// Multiplied by Match3BoardRenderer.vertTileDistance, so with a distance of 1.2 the mask's z
	/// shifts by -1.2 from the piece.
	/// </summary>
	protected Vector3 maskOffset = new Vector3(0,0,-1);

	/// <summary>
	/// Shared by every tunnel: each entry is one board piece counted in the fall area of one or
	/// more tunnels.
	/// </summary>
	private static List<Conflict> conflicts = new List<Conflict>();

	private bool isTunnelLeader;
	/// <summary>
	/// First non-tunnel piece below the tunnel, or null when the tunnel runs off the board; gates
	/// only open while it is set.
	/// </summary>
	private Match3BoardPiece tailPiece;
	private List<EmptyTunnelBoardPiece> tunnelGroup;
	private bool isClosingGates;
	/// <summary>
	/// Tiles that have started leaving the leader since the gates opened, compared with
	/// maxTilesToAllowEntry.
	/// </summary>
	private int tilesPassedCount;
	private int maxTilesToAllowEntry;
	/// <summary>
	/// Tiles seen leaving the piece above the leader; cachedCantBeTargetsInTunnel keeps their
	/// earlier cantBeTarget values at the same indexes, so both lists grow and clear together.
	/// </summary>
	private List<AbstractTile> tilesInTunnel;
    private List<Match3BoardPiece> piecesToFallTo;
	/// <summary>
	/// Set before the deferred opening work runs, so Update and the handlers can't start a second
	/// opening in between.
	/// </summary>
	private bool hasOpenGates;
	private List<bool> cachedCantBeTargetsInTunnel;

	private static Action ark;
	public override void Awake(){
		base.Awake();
		tunnelGroup = new List<EmptyTunnelBoardPiece>();
		tilesPassedCount = 0;
		
		
		// Pieces start closed; only OpenGates unblocks them.
		IsBlocked = true;

		isClosingGates = false;
		tilesInTunnel = new List<AbstractTile>();
		
		maxTilesToAllowEntry = 0;
        piecesToFallTo = new List<Match3BoardPiece>();
		
		hasOpenGates = false;	
		
		cachedCantBeTargetsInTunnel = new List<bool>();
		
		// Leader detection needs the links from UpdateLinks, so the rest of setup waits until the
		// board is shown.
		Match3Logic.OnShowBoard += HandleOnShowBoard;
	}
	
	void Update() {
		
			// The leader reopens when the tail empties or its tile starts moving; non-leaders
			// never take this branch.
			if(isTunnelLeader && !AllowTileFalling && !isClosingGates && !hasOpenGates ){
                if(tailPiece!=null && tailPiece.Tile == null || tailPiece != null && tailPiece.Tile != null && tailPiece.Tile.IsMoving){
					OpenGates();
				}
			}
		
		// While open, the slot count is refreshed every frame, so the front gate compares against
		// the current free slots rather than the count at opening.
		if(hasOpenGates){
			SetAreaOfEffectGroup();
			maxTilesToAllowEntry = GetAmmountOfSlotsForTunnel();
		}
	}

	public override void OnDestroy(){
		base.OnDestroy();
		// Non-leaders never subscribed to the next two events; removing a handler that was never
		// added is harmless in C#.
		AbstractBoardPiece.OnTileChanged -= HandleOnTileChanged;
		TileGravityController.OnTileStartedLeavingBoardPiece -= HandleOnTileStartedLeavingBoardPiece;		
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
		StopAllCoroutines();
	}

    public override void InitComponent( AbstractBoardRenderer _boardRenderer )  {
		base.InitComponent( _boardRenderer );
        if (spawnMask){
			SpawnMask();
		}
	}

	public override void UpdateLinks(){
		base.UpdateLinks();
		SetLinksProperly();
	}

	
	private void HandleOnShowBoard(float arg1, float arg2) {
		SecondaryInitComponent();
	}

	private void HandleOnTileChanged(AbstractBoardPiece sender, AbstractTile tile, AbstractTile oldTile) {
		if(isTunnelLeader && sender == tailPiece && !AllowTileFalling && tile == null && !isClosingGates && !hasOpenGates &&RenneZoUtils.IsInstanceValid){
				RenneZoUtils.Instance.DoAfterFrames(1,()=>{
					return;
				});
		}
		// The back gate shuts when the last recorded tile leaves the piece above the tail, which
		// SetLinksProperly makes the bottom tunnel piece.
		if(isTunnelLeader && isClosingGates && tailPiece != null && sender == tailPiece.TopLink && tile == null && oldTile != null && tilesInTunnel.Count > 0 && oldTile == tilesInTunnel[tilesInTunnel.Count-1] ){	
			CloseBackGate();
		}
		if(sender!= this){
			return;
		}
		
	}
	private void HandleOnTileStartedLeavingBoardPiece(AbstractBoardPiece piece, AbstractTile tile) {
		// Each tile leaving the piece above the leader becomes untargetable until CloseGates
		// restores its old value.
		if(isTunnelLeader && piece == TopLink){
			cachedCantBeTargetsInTunnel.Add(tile.cantBeTarget);
			tile.cantBeTarget = true;
			tilesInTunnel.Add(tile);
		}
		if(isTunnelLeader && piece == tailPiece && !AllowTileFalling && !isClosingGates && !tilesInTunnel.Contains(tile) && !hasOpenGates){
		}
		if(piece!= this){
			return;
		}
		// Counts departures from the leader itself; with three free slots, the third departure
		// shuts the front gate and resets both counters.
		if(isTunnelLeader && AllowTileFalling && !isClosingGates){
			tilesPassedCount++;
			if(tilesPassedCount >= maxTilesToAllowEntry){
					CloseFrontGate();
					tilesPassedCount = 0;
					maxTilesToAllowEntry = 0;
			}	
		}
	}

	private void HandleOnAnyTileDestroyed(AbstractTile obj) {
		if(isTunnelLeader && tailPiece != null && tailPiece == obj.BoardPiece  && !AllowTileFalling && !isClosingGates && !tilesInTunnel.Contains(tile)&& !hasOpenGates){
			// The tail has been freed, but the gates open only once it allows falling again.
			StartCoroutine(WaitForAllowFallToActivateToOpenGates(tailPiece));
		}
			
	}

	/// <summary>
	/// Polls once per frame; if the piece never allows falling, this keeps running until
	/// StopAllCoroutines in OnDestroy.
	/// </summary>
	private IEnumerator WaitForAllowFallToActivateToOpenGates(Match3BoardPiece piece){
		while(!piece.AllowTileFalling){
			yield return null;
		}
		OpenGates();

	}
	private void SecondaryInitComponent(){
		// Every piece hears tile changes but acts only if it leads; leaving and destroy events are
		// subscribed by the leader alone.
		CheckForLeader();
		if(isTunnelLeader){
			SetTailOfTunnel();
			SetTunnelGroup();
			TileGravityController.OnTileStartedLeavingBoardPiece += HandleOnTileStartedLeavingBoardPiece;
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		}
		AbstractBoardPiece.OnTileChanged += HandleOnTileChanged;
	}

	private void OpenGates(){
		if(hasOpenGates){
			return;
		}
		
		hasOpenGates = true;
		// Slot counting waits one frame; a zero count clears hasOpenGates, so Update can try again
		// later.
		RenneZoUtils.Instance.DoAfterFrames(1,()=>{
			SetAreaOfEffectGroup();
			maxTilesToAllowEntry = GetAmmountOfSlotsForTunnel();
			if(maxTilesToAllowEntry == 0){
				hasOpenGates = false;
				return;
			}
			foreach(EmptyTunnelBoardPiece empty in tunnelGroup){
				empty.AllowTileFalling = true;
				empty.IsBlocked = false;
			}
			return;
			});
	}

	private void CloseGates(){
		foreach(EmptyTunnelBoardPiece empty in tunnelGroup){
			empty.AllowTileFalling = false;
			empty.IsBlocked = true;
		}
		// Restores each recorded tile's cantBeTarget by matching index, then empties both lists.
		for(int i=0;i<tilesInTunnel.Count;i++){
			tilesInTunnel[i].cantBeTarget = cachedCantBeTargetsInTunnel[i];
		}	
		cachedCantBeTargetsInTunnel.Clear();
		tilesInTunnel.Clear();
		maxTilesToAllowEntry = 0;
		hasOpenGates = false;
	
	}

	/// <summary>
	/// Only the leader closes here; the rest of the group stays open so tiles already inside can
	/// drain.
	/// </summary>
	private void CloseFrontGate(){
		if(isTunnelLeader){
			AllowTileFalling = false;
			IsBlocked = true;
			isClosingGates = true;
		}
	}


	private void CloseBackGate(){
		CloseGates();		
		// Cleared after CloseGates, which lets Update reopen once the tail is free again.
		isClosingGates = false;
	}

	private void SpawnMask(){
		maskTransform = (Instantiate(Resources.Load(prefabSpawnMaskPath)) as GameObject).transform;
		maskTransform.name = string.Format("SpawnMask_{0}",name);												// (( TILES HAVE TO BE NAMED LIKE THIS, DON'T CHANGE THIS! )))
        maskTransform.parent = transform.parent;
        maskTransform.localPosition = this.transform.localPosition;
		maskTransform.localPosition += maskOffset * Match3BoardRenderer.vertTileDistance;
	}

	private void SetLinksProperly() {
		// Links this piece both ways with Top and Bottom, which is how the tail's TopLink comes to
		// point at the bottom tunnel piece.
		if(Top!= null){
			TopLink = Top;
			Top.BottomLink = this;
		}
		if(Bottom!=null){
			BottomLink = Bottom;
			Bottom.TopLink = this;
		}
		
		// A frame later, the diagonal bottom links are copied from the piece below, unless that
		// piece is a tunnel piece.
		RenneZoUtils.Instance.DoAfterFrames(1,()=>{
				
			
				
				if(BottomLink != null && !BottomLink.isTunnelPiece){
					BottomLeftLink = BottomLink.Left;
					BottomRightLink = BottomLink.Right;
				}
			
			return;
		});
	}


	private void CheckForLeader(){
		// A piece leads when the piece above is not a tunnel piece, giving each unbroken run one
		// leader.
		if(TopLink == null || !(TopLink is EmptyTunnelBoardPiece)){
			isTunnelLeader = true;
		}
	}

	
	private void SetTunnelGroup(){
		// Collects the leader and every consecutive EmptyTunnelBoardPiece below it.
		for(Match3BoardPiece piece = this;
			piece != null && piece is EmptyTunnelBoardPiece;
			piece = piece.BottomLink){
			tunnelGroup.Add(piece as EmptyTunnelBoardPiece);
		}
	}

	

	private void SetAreaOfEffectGroup(){
		piecesToFallTo = GetAreaOfEffectRecursively(tailPiece.TopLink,new List<Match3BoardPiece>());	
	}

	/// <summary>
	/// Walks down the column, keeping pieces that are empty or hold a matched tile, are not tunnel
	/// pieces, allow falling, aren't blocked or ignored, and share the leader's column; it stops
	/// before the next tunnel piece or at the bottom.
	/// </summary>
	private List<Match3BoardPiece> GetAreaOfEffectRecursively(Match3BoardPiece boardPiece, List<Match3BoardPiece> toIgnoreList){
		
		List<Match3BoardPiece> result = new List<Match3BoardPiece>();

		Match3BoardPiece piece = boardPiece;
		while(piece != null){	
			//No Tile or there's a Tile Matched
			if(piece.Tile== null || piece.Tile.IsMatched){
				
				if(!piece.isTunnelPiece && piece.AllowTileFalling && !piece.IsBlocked && !toIgnoreList.Contains(piece)){	
					if(piece.BoardPosition.col == BoardPosition.col){
						result.Add(piece);	
					
					}
				}
			}
			//If this Piece's BottomLink is a Tunnel Piece don't consider anything below it,				
			//	if it's not a tunnel, check the next piece below:
			piece = piece.BottomLink;
			
			if(piece != null && piece.isTunnelPiece){
				break;
			}
				
		}

		return result;
	}

	private void SetTailOfTunnel(){
		
		Match3BoardPiece piece = this;
		// The loop body is empty: it only advances past tunnel pieces.
		for(;
			piece != null && piece is EmptyTunnelBoardPiece;
			piece = piece.BottomLink){
				
		}
		tailPiece = piece;
	}

	private int GetAmmountOfSlotsForTunnel(){

		int result = 0;

		result = GetAmmountOfSlotFromAreaOffEffect();


		return result;
	}

	private int GetAmmountOfSlotFromAreaOffEffect(){

		return piecesToFallTo.Count;	
	}

	/// <summary>
	/// Joins existing conflicts on pieces in this area, then opens a new one owned by this piece
	/// for each area piece no conflict covers yet.
	/// </summary>
	private void UpdateConflicts(){
		//Check if there are new conflicts that this piece caused
		foreach(Conflict conf in conflicts){
			if(piecesToFallTo.Contains(conf.piece) && !conf.myOwners.Contains(this)){
				conf.AddOwner(this);
			}
		}

		//Check if the area of effect has pieces that this piece causes to conflict
		bool addConflict = true;
		foreach(Match3BoardPiece piece in piecesToFallTo){
			
			foreach(Conflict conf in conflicts){
		
				if(piece == conf.piece){
					addConflict = false;
				}
			}
			if(addConflict){
				conflicts.Add(new Conflict(this,piece));

			}else{
				addConflict = true;
			}
		}
	}

	/// <summary>
	/// Deletions wait until after the loop, because a List can't be changed while it is being
	/// enumerated.
	/// </summary>
	private void FinishConflicts(){
		List<Conflict> toDelete = new List<Conflict>();

		foreach(Conflict conf in conflicts){
				if(piecesToFallTo.Contains(conf.piece) && conf.myOwners.Contains(this)){
					if(conf.myOwners.Count >1){
						conf.RemoveOwner(this);
					}else{
						toDelete.Add(conf);
					}
					
				}
			}

			foreach(Conflict delete in toDelete){
				conflicts.Remove(delete);
			}
	}

	/// <summary>
	/// For each piece claimed by several tunnels, the owner with the highest maxTilesToAllowEntry
	/// (the first on a tie) gives up one slot and drops out; owners at 3 and 2 leave the first at
	/// 2. At most one owner leaves per conflict per call.
	/// </summary>
	private static void SolveConflicts(){
		foreach(Conflict conf in conflicts){
			if(conf.myOwners.Count > 1){
				EmptyTunnelBoardPiece winner = null;
				foreach(EmptyTunnelBoardPiece empty in conf.myOwners){
					if(winner == null){
						winner = empty;
						continue;	
					}
					if(empty.maxTilesToAllowEntry > winner.maxTilesToAllowEntry){
						winner = empty;
					}
				}
				winner.maxTilesToAllowEntry--;
				conf.myOwners.Remove(winner);
			}
		}
	}






	
}

/// <summary>
/// Records one board piece and every tunnel whose fall area counts it; the constructor's owner is
/// the first.
/// </summary>
public class Conflict{
	public List<EmptyTunnelBoardPiece> myOwners;
	public Match3BoardPiece piece;

	public Conflict(EmptyTunnelBoardPiece _owner, Match3BoardPiece _conflicPiece){
		myOwners = new List<EmptyTunnelBoardPiece>();
		piece = _conflicPiece;
		myOwners.Add(_owner);
	}

	/// <summary>
	/// Null owners are ignored; duplicates are not checked here.
	/// </summary>
	public void AddOwner(EmptyTunnelBoardPiece _owner){
		if(_owner != null)
			myOwners.Add(_owner);
	}
	public void RemoveOwner(EmptyTunnelBoardPiece _owner){
		if(_owner != null)
			myOwners.Remove(_owner);
	}
}
