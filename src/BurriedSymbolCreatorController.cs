/*
 * Picks one configured symbol list at random and spawns a buried symbol for each entry, parenting
 * it under the active board's renderer and passing it its SymbolCreation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class BurriedSymbolCreatorController : AbstractBoardController
{
	public GameObject burriedSymbolPrefab;
	public List<SymbolList> symbolsToCreate;
	int index;

	public override void InitComponent()
	{
		// Int Random.Range excludes its upper bound, so any list can be chosen. An empty
		// symbolsToCreate still gives index 0, and indexing then throws.
		index = UnityEngine.Random.Range(0, symbolsToCreate.Count);
		foreach(SymbolCreation sc in symbolsToCreate[index].list)
		{
			if(CheckIfValidDroidCreation(sc))
			{
				CreateBurriedDroid(sc);
			}else
			{
				Debug.LogError("The droid: " + sc +", isn't valid");
			}
		}
	}

	bool CheckIfValidDroidCreation(SymbolCreation droidCreation)
	{
		return true;
	}

	void CreateAllDroids()
	{
		foreach(SymbolCreation sc in symbolsToCreate[index].list)
		{
			if(CheckIfValidDroidCreation(sc))
			{
				CreateBurriedDroid(sc);
			}else
			{
				Debug.LogError("The droid: " + sc +", isn't valid");
			}
		}
	}

	void CreateBurriedDroid(SymbolCreation droidCreation)
	{
		GameObject go = Instantiate(burriedSymbolPrefab);
		BurriedSymbol bd = go.GetComponent<BurriedSymbol>();
		if(Singleton<Match3Manager>.IsInstanceValid)
			go.transform.SetParent(Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.transform);
		else
			Debug.LogError("BurriedSymbol couldn't be made chuil of boardRenderer.Transform");
		
			// Runs even when parenting failed.
			bd.InitComponent(droidCreation);
	}

	[Serializable]
	public class SymbolList
	{
		public SymbolCreation[] list;
	}
}

/// <summary>
/// Origin cell and size, in cells, of a buried symbol's block.
/// </summary>
[System.Serializable]
public class SymbolCreation
{
	public int row;
	public int col;
	public int rowSize;
	public int colSize;
}
