/*
 * Tracks a win condition where tile targets in destroyTiles must be met one after another, in
 * array order. InitComponent subscribes to the static tile-destroyed event. Each destruction is
 * deferred through the turn director, counted against the current target only, and then CheckWin
 * runs. AllDestroyed moves numberOfSequencesCompleted forward once a target is met and sets
 * isWaiting. While waitUntilExternal is true, isWaiting makes TileDestroyed ignore destructions
 * until other code clears the flag. Meeting the last target unsubscribes and reports a win.
 */
using UnityEngine;
using System.Linq;
using System;
using ElmeNex;

[System.Serializable]
public class DestroyTilesPair : ICloneable
{
	[TileType]
	public int tileType;
	public bool isByColor;
	[Colors]
	public int tileColor;
	public Sprite specificTileThumbnail;
	public int number;
	public int current;
	
	public DestroyTilesPair()
	{
		current = 0;
	}
	
	public DestroyTilesPair(DestroyTilesPair other)
	{
		this.tileType = other.tileType;
		this.isByColor = other.isByColor;
		this.tileColor = other.tileColor;
		this.specificTileThumbnail = other.specificTileThumbnail;
		this.number = other.number;
		this.current = other.current;
	}
	
	public DestroyTilesPair(int _tileType, bool _isByColor, int _tileColor,
	                        int _number, int _current, Sprite _tileSpecificThumbnail)
	{
		tileType = _tileType;
		isByColor = _isByColor;
		tileColor = _tileColor;
		this.number = _number;
		this.current = _current;
		
		specificTileThumbnail = _tileSpecificThumbnail;
	}

 	/// <summary>
 	/// MemberwiseClone makes a shallow copy, so the clone shares the same Sprite reference.
 	/// </summary>
 	public object Clone() {
        return this.MemberwiseClone();
    }
}

public class WinCollectTilesSequential : AbstractWinCondition
{
	//win condition
	
	//destroy specific tiles properties
	[Space(5)]
	[Header("WinDestroyTiles properties")]
	public DestroyTilesPair[] destroyTiles;
	/// <summary>
	/// Index of the target in progress; every per-target read below indexes destroyTiles with it.
	/// </summary>
	public int numberOfSequencesCompleted;
	public bool isWaiting = false;
	public bool waitUntilExternal = true;
	
	string errorText = string.Empty;
	
	protected virtual void OnDestroy()
	{
		// The event is static, so without this a destroyed component would still receive
		// callbacks.
		Match3TurnDirector.OnAnyTileDestroyed -= OnAnyTileDestroyed;
	}
	
	public override void InitComponent()
	{
		base.InitComponent();
		this.numberOfSequencesCompleted = 0;
		Match3TurnDirector.OnAnyTileDestroyed += OnAnyTileDestroyed;
	}
	
 	protected override void UpdateMinimumWinRequirement() 
	{
	}
	
	public override object[] GetCondition()
	{
		// Only the target in progress is exposed, not the whole sequence.
		return new object[1] { destroyTiles[numberOfSequencesCompleted] };
	}
	
	public override AbstractWinCondition[] GetWinConditions()
	{
		return new AbstractWinCondition[1] { this };
	}
	
	public override bool CheckErrors()
	{
		bool hasErrors = false;

		foreach(DestroyTilesPair _tile in destroyTiles)
		{
			// Each target needs a positive number and must start below it; the first failing pair
			// sets errorText and stops the loop.
			if(_tile.number <= 0)
			{
				errorText = "Destroy Tiles: Target could not be 0";
				return true;
			}
			else if(_tile.current >= _tile.number)
			{
				errorText = "Destroy Tiles: Current can't be more than Target";
				return true;
			}
		}

		return hasErrors;
	}

	public override string messageError
	{
		get
		{
			return errorText;
		}
	}

    public override float CalculateObjectiveProgress()
    {
		int totalAmount = 0;
		int totalCurrent = 0;

		for(int c = 0; c < destroyTiles.Length; c++)
        {
			// Each pair's count is clamped to its target, so overshoot adds no extra progress.
			// Example: targets 5 and 3 with counts 6 and 1 give (5+1)/8 = 0.75.
			int current = Mathf.Clamp( destroyTiles[c].current, 0, destroyTiles[c].number);
			totalCurrent += current;
			totalAmount += destroyTiles[c].number;
		}

		return (float) totalCurrent / (float) totalAmount;
	}

	public override bool Check()
	{
		bool goalCompleted = AllDestroyed(null);
		return goalCompleted;
	}

	public override int GetObjectivesLeft()
	{
		int val = 0;
		foreach(DestroyTilesPair _tile in destroyTiles)
		{
			// Sums what is left across all pairs, counting a pair already past its target as zero.
			val += Mathf.Max(0, _tile.number - _tile.current);
		}
		return val;
	}
	
	public override Sprite GetThumbnail(int index = 0)
	{
		return destroyTiles[index].specificTileThumbnail;
	}
	
	protected override void InitializeGoalInfo()
	{
		base.InitializeGoalInfo();
		Sprite tileTypeThumbnail = null;
		
		// Only the first target is shown at start, with a null thumbnail; later targets appear
		// through UpdateGoalInfo.
		CreateAndInitializeGoalInfo(tileTypeThumbnail, (destroyTiles[0].number - destroyTiles[0].current).ToString(), true, destroyTiles[0]);
	}

	protected virtual void OnAnyTileDestroyed(AbstractTile tile)
	{
		// Counting waits until the turn director releases this lock rather than running inside the
		// event.
		Match3Manager.Instance.match3TurnDirector.LockDestroyTurn(
			this, Match3TurnDirector.TurnStates.Basic, 0, 
			delegate{ TileDestroyed(tile); } );
	}

	private void TileDestroyed(AbstractTile tile)
	{
		if(waitUntilExternal && isWaiting)
			return;
			
		UpdateTileDestroyPairs(tile);
		CheckWin();
	}
	
	public void UpdateTileDestroyPairs(AbstractTile tile)
	{
		DestroyTilesPair currentTilePairToBeDestroyed = destroyTiles[numberOfSequencesCompleted];
		int tileValue = tile.TileValue;
		// Example: a tile with value 2 yields "-2" and adds 2 to current, so one tile can count
		// more than once.
		string change = string.Format("-{0}", tileValue);

		if(currentTilePairToBeDestroyed.isByColor)
		{
			// Color matching requires canHaveColor and excludes MetalGemBlockerTile even when its
			// color matches.
			if(tile.canHaveColor && tile.tileColor == currentTilePairToBeDestroyed.tileColor && !(tile is MetalGemBlockerTile))
			{
				currentTilePairToBeDestroyed.current += tileValue;
				UpdateGoalInfo(this, (currentTilePairToBeDestroyed.number - currentTilePairToBeDestroyed.current).ToString(), change, tile);
			}
		}
		else
		{
			if(currentTilePairToBeDestroyed.tileType == tile.tileType)
			{   
				currentTilePairToBeDestroyed.current += tileValue;
				UpdateGoalInfo(this, (currentTilePairToBeDestroyed.number - currentTilePairToBeDestroyed.current).ToString(), change, tile);
			}
		}
	}

	protected bool AllDestroyed(DestroyTilesPair[] destroyPairTiles = null)
	{
		if(destroyPairTiles == null)
		{
			destroyPairTiles = this.destroyTiles;
		}

		// Example with targets of 5 and 3: at index 0, reaching 5 moves the index to 1 but still
		// returns false. At index 1, reaching 3 returns true.
		if(numberOfSequencesCompleted < destroyTiles.Length-1)
		{
			if(destroyPairTiles[numberOfSequencesCompleted].current >= destroyPairTiles[numberOfSequencesCompleted].number)
			{
				numberOfSequencesCompleted++;
				isWaiting = true;
			}
			return false;
		}
		else
		{
			if(destroyPairTiles[numberOfSequencesCompleted].current < destroyPairTiles[numberOfSequencesCompleted].number)
			{
				return false;
			}
			Match3TurnDirector.OnAnyTileDestroyed -= OnAnyTileDestroyed;
			return true;
		}
	}

	public override WinConditionStatusData GetWinConditionStatus()
	{
		var status = new WinConditionStatusData(1);
		status.isTile[0] = true;
		// Status describes the target currently in progress.
		status.isByColor[0] = destroyTiles[numberOfSequencesCompleted].isByColor;
		if(status.isByColor[0])
		{
			status.tileData[0] = destroyTiles[numberOfSequencesCompleted].tileColor;
		}
		else
		{
			status.tileData[0] = destroyTiles[numberOfSequencesCompleted].tileType;
		}
		status.remaining[0] = destroyTiles[numberOfSequencesCompleted].number - destroyTiles[numberOfSequencesCompleted].current;
		
		return status;
	}
}
