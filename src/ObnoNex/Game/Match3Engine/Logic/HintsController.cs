using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the player a possible move after timeToShowHint seconds without one being made, on a
/// stable board: its tiles glow. StopHintTiles hides it (and with lockHints keeps hints off until
/// the same owner calls ShowHint with unlock); ShowSpecificHint shows a given move at once.
/// </summary>
public class HintsController : MonoBehaviour
{
	[Header("Hints")]
	public float timeToShowHint = 5f;

	readonly List<object> lockOwners = new List<object>();
	PossibleMatch currentHint;
	float idleTime;

	/// <summary>
	/// The move shown now; null when no hint is shown.
	/// </summary>
	public PossibleMatch CurrentHint
	{
		get { return currentHint; }
	}

	void Awake()
	{
		BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
		Match3TurnDirector.OnNewMove += HandleOnNewMove;
	}

	void OnDestroy()
	{
		BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
	}

	void Update()
	{
		if (currentHint != null)
		{
			if (!IsHintStillValid(currentHint))
			{
				HideHint();
			}
			return;
		}

		if (!CanShowHint())
		{
			idleTime = 0f;
			return;
		}

		idleTime += Time.deltaTime;
		if (idleTime >= timeToShowHint)
		{
			List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
			Match3Manager.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);
			if (possibleMatches.Count > 0)
			{
				DisplayHint(possibleMatches[0]);
			}
			GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
			idleTime = 0f;
		}
	}

	/// <summary>
	/// Hints may come again (the owner's lock is released with unlock); the wait starts over.
	/// </summary>
	public void ShowHint(object owner, bool unlock = false)
	{
		if (unlock)
		{
			lockOwners.Remove(owner);
		}
		idleTime = 0f;
	}

	public void StopHintTiles(object owner, bool lockHints = false)
	{
		HideHint();
		idleTime = 0f;
		if (lockHints && !lockOwners.Contains(owner))
		{
			lockOwners.Add(owner);
		}
	}

	public void ShowSpecificHint(PossibleMatch possibleMatch)
	{
		HideHint();
		if (possibleMatch != null)
		{
			DisplayHint(possibleMatch);
		}
	}

	bool CanShowHint()
	{
		if (lockOwners.Count > 0 || !Match3Manager.IsInstanceValid)
		{
			return false;
		}
		Match3Manager manager = Match3Manager.Instance;
		return manager.logic != null && manager.logic.CanPlayerMove && manager.logic.IsBoardStable
			&& manager.matchesController != null && (manager.tileSwitchInput == null || manager.tileSwitchInput.IsEnabled);
	}

	static bool IsHintStillValid(PossibleMatch possibleMatch)
	{
		foreach (AbstractTile tile in possibleMatch.matcheableTiles)
		{
			if (tile == null || tile.isDestroying || tile.IsMoving)
			{
				return false;
			}
		}
		return true;
	}

	void DisplayHint(PossibleMatch possibleMatch)
	{
		currentHint = possibleMatch;
		foreach (AbstractTile tile in possibleMatch.matcheableTiles)
		{
			SWTileGraphicController graphics = tile != null ? tile.tileGraphicController as SWTileGraphicController : null;
			if (graphics != null)
			{
				graphics.ActivateGlow(SWGlowEffectType.BRIGHT_GLOW, SWGlowEffectDirection.RIGHT);
			}
		}
	}

	void HideHint()
	{
		if (currentHint == null)
		{
			return;
		}
		foreach (AbstractTile tile in currentHint.matcheableTiles)
		{
			SWTileGraphicController graphics = tile != null ? tile.tileGraphicController as SWTileGraphicController : null;
			if (graphics != null)
			{
				graphics.DeactivateGlow();
			}
		}
		currentHint = null;
	}

	void HandleOnUserStartedTilesSwitch(AbstractTile tileA, AbstractTile tileB)
	{
		HideHint();
		idleTime = 0f;
	}

	void HandleOnNewMove(AbstractTile tileA, AbstractTile tileB)
	{
		HideHint();
		idleTime = 0f;
	}
}
