/*
 * Collects, as one target group, every tile on the current board whose type matches the tile type
 * registered under the name InmortalBlocker. The condition argument is ignored.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex;
using ElmeNex.Core.Utils;
using ObnoNex.Game.WorldRepresentation.Characters.ActorsCoreMemory;  
using Core.Json.Levels.CharactersSerializer;
using DG.Tweening;

namespace ObnoNex.Game.WorldRepresentation.Characters.Behaviours.Conditions
{
	public class DestroyInmortalBlocker : Abstract.AbstractActionForWinCondition
	{
		public override List<List<AbstractTile>> GetTargets( object condition = null)
		{
			List<AbstractTile> DestroyInmortalBlocker = new List<AbstractTile>();

			BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
			for (int row = 0; row < boardData.numRows ; row++)
			{
				for (int col = 0; col < boardData.numColumns ; col++)
				{
					// The type is looked up by name again for every occupied cell. Empty cells and
					// pieces without a tile are skipped.
					if (boardData[row,col]!=null && boardData[row,col].Tile!= null && boardData[row,col].Tile.tileType == Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("InmortalBlocker"))
					{
						DestroyInmortalBlocker.Add(boardData[row,col].Tile);
					}
				}
			}

			return new List<List<AbstractTile>> { DestroyInmortalBlocker };
		}

	}
}
