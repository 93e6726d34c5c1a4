/*
 * Holds a choice of board size and resolves it to a Vector2 on demand, using the same rule as the
 * size-selecting action but returning the value instead of storing it. CharacterSize needs
 * SetCharacter to have been called first. The character is not serialized, and the copy
 * constructor leaves it null.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using UnityEngine;

public class SizeOnBoard
{
	public SizeOnBoard.SelectTypes type;

	public int xSize;

	public int ySize;

	private Character character;

	public SizeOnBoard(SizeOnBoard other)
	{
		this.character = null;
		this.type = other.type;
		this.xSize = other.xSize;
		this.ySize = other.ySize;
	}

	public SizeOnBoard()
	{
		this.character = null;
		this.type = SizeOnBoard.SelectTypes.BoardSize;
		this.xSize = 0;
		this.ySize = 0;
	}

	public void SetCharacter(Character _character)
	{
		this.character = _character;
	}

	public Vector2 GetSize()
	{
		// Stays (1,1) for an unknown type. It also stays (1,1) when CharacterSize has no
		// character, in which case an error is logged.
		Vector2 value = new Vector2(1f, 1f);
		SizeOnBoard.SelectTypes type = this.type;
		if (type != SizeOnBoard.SelectTypes.BoardSize)
		{
			if (type != SizeOnBoard.SelectTypes.CharacterSize)
			{
				if (type == SizeOnBoard.SelectTypes.SpecificSize)
				{
					value = new Vector2((float)this.xSize, (float)this.ySize);
				}
			}
			else if (this.character == null)
			{
				Debug.LogError("SizeOnBoard - Can not set the character size because character is null");
			}
			else
			{
				value = this.character.Animator.sizeOnBoard;
			}
		}
		else
		{
			BoardData boardData = ElmeNex.Core.Utils.Singleton<Match3Manager>.Instance.boardData;
			// BoardSize returns (numColumns, numRows) of the current board.
			value = new Vector2((float)boardData.numColumns, (float)boardData.numRows);
		}
		return value;
	}

	public Dictionary<string, object> Serialize()
	{
		return new Dictionary<string, object>
		{
			{
				"type",
				(int)this.type
			},
			{
				"xSize",
				this.xSize
			},
			{
				"ySize",
				this.ySize
			}
		};
	}

	public void Deserialize(object jsonData)
	{
		Dictionary<string, object> dictionary = (Dictionary<string, object>)jsonData;
		// The three values are read from a nested "size" entry, while Serialize returns them flat.
		// A null entry leaves the current values unchanged.
		Dictionary<string, object> jsonDictionary = (Dictionary<string, object>)dictionary["size"];
		if (jsonDictionary != null)
		{
			this.type = (SizeOnBoard.SelectTypes)RenneZoUtils.TryGetValue<int>(jsonDictionary, "type", 0);
			this.xSize = RenneZoUtils.TryGetValue<int>(jsonDictionary, "xSize", 0);
			this.ySize = RenneZoUtils.TryGetValue<int>(jsonDictionary, "ySize", 0);
		}
	}

	public enum SelectTypes
	{
		BoardSize,
		CharacterSize,
		SpecificSize
	}
}
