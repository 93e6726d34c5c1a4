/*
 * Base for trigger tiles. Awake marks each one as a trigger. When a swap animation begins and
 * ends, the tile hands itself and its neighbour to the Match3Manager's combined-trigger
 * controller. Helpers check whether a tile may be hit, optionally by colour, and whether an
 * unmatched, targetable tile of a given colour is still on the board. CatchTypes announces a
 * two-type combination through the static event.
 */
using UnityEngine;
using ElmeNex.Core.Utils;

public abstract class TriggerTile : AbstractTile {

	public delegate void TriggerTilesCombined(int typeA, int typeB);

	public int destroyColor { get; set; }
	public bool isTriggerCombined { get; set; }
	bool isDestructionFinished;

	[Space(5)]
	[Header("Trigger properties")]
	public GameObject triggerEffect;

	public static event TriggerTilesCombined OnTriggerTilesCombined;

	protected override void Awake(){
		base.Awake ();
		isTrigger = true;
		isTriggerCombined = false;
	}

	public virtual void TriggerTileAbility(){
		audioLibrary.ReproduceActivatedAudio ();
	}
	
	public virtual void FinishDestruction (){
		// Effects may finish their owner and its partner a second time when they end: a trigger goes once.
		if (isDestructionFinished)
			return;
		isDestructionFinished = true;
		TileDestroy (false, true, true, true);
	}

	public override void InitComponent (){
		base.InitComponent ();
		TileSpriteRenderer rd = tileGraphicController.GetRendererComponent ();
		if (rd) {
			rd.Init (this);
		} else {
			Debug.LogError( string.Format( "Tile {0} doesn't have a renderer. Most likely the folder prefab is not properly configurated as haveColor", this ));
		}
	}

	public override void RaiseEventTileSwitchAnimBegan (AbstractTile neighborTile){
		base.RaiseEventTileSwitchAnimBegan (neighborTile);

		// A swap with another trigger is a combination, so it is not reversed when no match
		// follows.
		if (theOtherTileSwitched != null && theOtherTileSwitched.isTrigger) {
			canSwitchBackOnMatchFail = false;
		}

		// The controller's answer decides whether this swap counts as a combined trigger.
		isTriggerCombined = Singleton<Match3Manager>.Instance.triggersCombinedController.PrepareCombinedTriggerTiles (this, neighborTile);
	}
	
	public override void RaiseEventTileSwitchAnimEnded (AbstractTile neighborTile){
		base.RaiseEventTileSwitchAnimEnded (neighborTile);
		Singleton<Match3Manager>.Instance.triggersCombinedController.StartDestroyForTriggerTiles (this, neighborTile);
	}

	protected bool IsValidTarget (AbstractTile tile ){
		AbstractTile t = tile as AbstractTile;
		return t != null && t.isDestructible && !t.isDestroying && !t.isBroken && !t.cantBeTarget;
	}

	public bool IsValidTarget (AbstractTile tile, int destroyColor ){
		AbstractTile t = tile as AbstractTile;
		return t != null && t.isDestructible && t.tileColor == destroyColor && !t.isDestroying && !t.isBroken && !t.cantBeTarget;
	}

	public bool IsNormalOrTriggerTile ( AbstractTile tile ){
		// Here tile type 0 counts as a normal tile.
		if( tile.tileType == 0 || tile.isTrigger  )
			return true;

		return false;
	}

	protected bool CheckIfColorInBoard( int color ){
		BoardData bd = Singleton<Match3Manager>.Instance.boardData;
		for( int r = 0; r < bd.numRows; r++ ){
			for( int c = 0; c < bd.numColumns; c++ ){
				// Scans every cell row by row and returns at the first hit. Empty cells and cells
				// without a tile are skipped.
				if( bd[ r, c ] != null && bd[ r, c ].Tile != null && bd[ r, c ].Tile.tileColor == color && !bd[ r, c ].Tile.IsMatched && !bd[ r, c ].Tile.isDestroying && !bd[ r, c ].Tile.cantBeTarget )
					return true;
			}
		}

		return false;
	}

	protected void CatchTypes( int typeA, int typeB ){
		// The event is raised only when a listener is subscribed.
		if( OnTriggerTilesCombined != null )
			OnTriggerTilesCombined( typeA, typeB );
	}
}
