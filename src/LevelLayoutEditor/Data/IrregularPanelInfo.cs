using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

namespace LevelLayoutEditor.Data {
	/// <summary>
	/// A cage panel covering an arbitrary set of cells rather than a rectangle.
	/// </summary>
	[System.Serializable]
	public class IrregularPanelInfo {
	    public List<CellPos> Cells = null; // The cell position, in RowxCol format, of every cell this panel will cover.

	    public int MinRow = 0;
	    public int MinCol = 0;
	    public int MaxRow = 0;
	    public int MaxCol = 0;
	    public int Lives  = 0;
	    public int Layer  = 0;
	    
	    
	    /// <summary>
	    /// Stored as three floats for JSON; the ignored CounterPositionOffset property packs them
	    /// into a Vector3 both ways.
	    /// </summary>
	    public float CounterPositionOffset_X = 0.0f, CounterPositionOffset_Y = 0.0f, CounterPositionOffset_Z = 0.0f; // The position offset of the life counter caused by the bars.
	    
	    [JsonIgnore]
	    public Vector3 CounterPositionOffset { get { return new UnityEngine.Vector3(this.CounterPositionOffset_X, this.CounterPositionOffset_Y, this.CounterPositionOffset_Z); } set { this.CounterPositionOffset_X = value.x; this.CounterPositionOffset_Y = value.y; this.CounterPositionOffset_Z = value.z; } }
	    
        /**
		 * Create a new instance of IrregularCagePanelConfiguration.
		 * @param _boardPiecesGOs This is an array containing all the board pieces GOs from a board.
		 * @return
		 */
	    public IrregularCagePanelConfiguration ToGameOject (UnityEngine.GameObject[,] _boardPiecesGOs) {

			// An empty Cells list yields null, not an empty panel.
			if (this.Cells.Count == 0)
				return null;
			
		    IrregularCagePanelConfiguration panelConfig = new IrregularCagePanelConfiguration();

			// The bounds are copied as given and not recomputed from Cells.
			panelConfig.useZones = false;
			panelConfig.minRow = this.MinRow;
			panelConfig.maxRow = this.MaxRow;
			panelConfig.minCol = this.MinCol;
			panelConfig.maxCol = this.MaxCol;
		    panelConfig.lives   = this.Lives;
		    panelConfig.layer   = this.Layer;
		    panelConfig.uiCounterPositionOffset = this.CounterPositionOffset;
		    panelConfig.pieces = new System.Collections.Generic.List<AbstractBoardPiece>(this.Cells.Count);
		    
		    UnityEngine.GameObject boardPieceGO;
		    foreach (CellPos cellPos in this.Cells) {
		    	// Each cell must lie inside the board array. Cells with no board piece are left
		    	// out, so pieces can be shorter than Cells.
		    	boardPieceGO = _boardPiecesGOs[cellPos.Row, cellPos.Col];
		    	if (boardPieceGO == null)
		            continue;
				panelConfig.pieces.Add(boardPieceGO.GetComponent<AbstractBoardPiece>());
			}
			
			return panelConfig;
		}
	}
}
