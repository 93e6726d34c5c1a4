/*
 * Serializable tutorial board settings: a color, the tiles to place, one tile to move, extra tiles
 * to highlight, and behaviour flags.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialBoardConfig
{
	[Colors]
	public int specificColor;

	public List<TutorialTile> tutorialTiles;

	public TutorialTileToMove tutorialTileToMove;

	public List<ExtraTutorialTile> extraTilesToHighlight;

	public bool hasAutoCorrectNeighborTiles;

	public bool useRandomColor = true;

	public bool spawnsTilesForTutorials = true;
}
