using System;
using UnityEngine;

/// <summary>
/// Builds a board's grid from its pieces and puts the tiles on it. OnBoardFinishedSetup is raised
/// once the board is ready to be played.
/// </summary>
public abstract class AbstractBoardRenderer : MonoBehaviour
{
	public static event Action<AbstractBoardRenderer> OnBoardFinishedSetup;

	public abstract void InitializeBoardRenderer();

	protected void RaiseOnBoardFinishedSetup()
	{
		if (OnBoardFinishedSetup != null)
		{
			OnBoardFinishedSetup(this);
		}
	}
}
