using UnityEngine;

/// <summary>
/// Turns the board's events into audio events: Awake subscribes the handlers to the engine's static events and
/// OnDestroy removes them, so a destroyed board leaves none behind. A subclass decides what each handler sends.
/// The combo, fall and last-matches handlers have no engine event to follow: the destroy effects play those
/// sounds themselves.
/// </summary>
public abstract class GameplayAudioEventsBroadcaster : MonoBehaviour
{
	protected virtual void Awake()
	{
		BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch;
		BoardAnimations.OnUserTilesSwitchBad += HandleOnUserTilesSwitchBad;
		Match3Logic.OnWinGame += HandleOnWinGame;
		Match3Logic.OnLoseGame += HandleOnLoseGame;
		BoardShuffleController.OnBoardShuffleRequired += HandleOnBoardShuffleRequired;
		TileBounceEffect.OnTileBounced += HandleOnTileBounced;
	}

	protected virtual void OnDestroy()
	{
		BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
		BoardAnimations.OnUserTilesSwitchBad -= HandleOnUserTilesSwitchBad;
		Match3Logic.OnWinGame -= HandleOnWinGame;
		Match3Logic.OnLoseGame -= HandleOnLoseGame;
		BoardShuffleController.OnBoardShuffleRequired -= HandleOnBoardShuffleRequired;
		TileBounceEffect.OnTileBounced -= HandleOnTileBounced;
	}

	protected abstract void HandleOnDirectionalWithDirectionalDestroyed(AbstractTile directionalOne, AbstractTile directionalTwo);

	protected abstract void HandleOnCBombCBombDestroyed();

	protected abstract void HandleOnDirectWithBombDestroyed();

	protected abstract void HandleOnUserTilesSwitchBad(AbstractTile arg1, AbstractTile arg2);

	protected abstract void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2);

	protected abstract void HandleOnCompletedFall();

	protected abstract void HandleOnDestroyLastFoundMatches();

	protected abstract void HandleOnWinGame();

	protected abstract void HandleOnLoseGame();

	protected abstract void HandleOnBoardShuffleRequired();

	protected abstract void HandleOnTileBounced(TileBounceEffect bounce);
}
