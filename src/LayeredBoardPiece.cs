/*
 * Gives a board piece a count of covering layers that drops by one per hit, or per non-blocker
 * tile destroyed on it. Each drop shows sprite NumLayers-1 through LayeredBoardPieceRenderer and
 * raises OnLayeredBoardPieceHit. At zero, the renderer hides all layers,
 * OnLayeredBoardPieceHasNoLayersLeft fires, and the piece stops listening for tile destructions.
 */
using UnityEngine;
using System;

public class LayeredBoardPiece : Match3BoardPiece {

	public static event Action<AbstractBoardPiece> OnLayeredBoardPieceHit;
	public static event Action<AbstractBoardPiece> OnLayeredBoardPieceHasNoLayersLeft;

    [Space(5),Header("LayeredBoardPiece properties")]
    public int NumLayers;
	public bool isIlluminable;

	private GameObject rendererObject;
	private string originalEditorIconName;
	
	protected override void OnDrawGizmos(){
        string prefix;
        if (!isIlluminable)
             prefix = "LayeredBoardPiece";
        else prefix = "IlluminableBoardPiece";

		// Two layers, not illuminable, gives Gizmo_LayeredBoardPiece_2 under EditorIcons.
		editorModeIconName = string.Format ("{0}_{1}", prefix, NumLayers.ToString() );
        string iconPath;
        iconPath = string.Format("EditorIcons/Gizmo_{0}.{1}", editorModeIconName, editorModeIconExtension);
        Gizmos.DrawIcon( transform.position, iconPath, true );
	}
	
	public override void OnDestroy(){			
		base.OnDestroy();

		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
    }
	
	/// <summary>
	/// Shows sprite index NumLayers-1, so three layers start on sprites[2].
	/// </summary>
	public override void InitComponent( AbstractBoardRenderer _boardRenderer ) {
		base.InitComponent( _boardRenderer );
		(pieceRenderer as LayeredBoardPieceRenderer).InitComponent();
		(pieceRenderer as LayeredBoardPieceRenderer).SetLayer(NumLayers-1);
		
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
    }

    public override void HitPiece() {
        base.HitPiece();
		// A hit on a piece with no layers left does only the base hit.
		if(NumLayers > 0){
       		RemoveLayer();
		}
		
    }

	/// <summary>
	/// Base results are discarded: this always reports layers, even when none remain, while
	/// GetLayersLeft returns NumLayers.
	/// </summary>
	public override bool HasLayers() {
		base.HasLayers();
		return true;
	}

	public override int GetLayersLeft() {
		base.GetLayersLeft();
		return NumLayers;
	}

	void HandleOnAnyTileDestroyed(AbstractTile tile){
		// Blocker tiles and tiles on other pieces cost no layer; the removal runs as the callback
		// of the turn director's LockDestroyTurn.
		if(!(tile is BlockerTile) &&  tile.BoardPiece != null && tile.BoardPiece == this) {
				Match3Manager.Instance.match3TurnDirector.LockDestroyTurn(this,Match3TurnDirector.TurnStates.Basic,0,()=>{
					TileDestroyed(tile);
					return;
				});
		}
	}

    /// <summary>
    /// Scoring passes to the base only while one layer remains.
    /// </summary>
    protected override void LaunchAddScore() {
        if (NumLayers == 1) {
            base.LaunchAddScore();
        }
    }

	public virtual void ForceDestroy(){
		// Zeroing first makes the following RemoveLayer take the no-layers branch, hiding the
		// layers and raising both events.
		NumLayers = 0;
		TileDestroyed(Tile);
	}

	void TileDestroyed(AbstractTile tile){

		RemoveLayer();
	}

	void RemoveLayer(){
			NumLayers--;
			if(NumLayers > 0){
				(pieceRenderer as LayeredBoardPieceRenderer).SetLayer(NumLayers-1);
			}else{
				(pieceRenderer as LayeredBoardPieceRenderer).DisableAllLayers();
			
				if (OnLayeredBoardPieceHasNoLayersLeft != null)
					OnLayeredBoardPieceHasNoLayersLeft(this);
				Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
			}
			
			// Fires for every removal, including the last, after the no-layers event.
			if (OnLayeredBoardPieceHit != null)
				OnLayeredBoardPieceHit(this);
	}

	/// <summary>
	/// Going from zero or below (ForceDestroy leaves -1) to a positive count re-subscribes, since
	/// the handler left when the layers ran out.
	/// </summary>
	public void ManualSetLayers (int newLayers) {
		if (NumLayers <= 0 && newLayers > 0) {
			Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
		}
		NumLayers = newLayers;
		// Same display handling as RemoveLayer but raises no hit event; a value of zero or less
		// unsubscribes.
		if(NumLayers > 0){
				(pieceRenderer as LayeredBoardPieceRenderer).SetLayer(NumLayers-1);
			}else{
				(pieceRenderer as LayeredBoardPieceRenderer).DisableAllLayers();
			
				if (OnLayeredBoardPieceHasNoLayersLeft != null)
					OnLayeredBoardPieceHasNoLayersLeft(this);
				Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
			}
	}
}
