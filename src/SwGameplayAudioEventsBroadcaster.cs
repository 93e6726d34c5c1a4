/*
 * Adds blocker, regeneration and turn sounds to the gameplay broadcaster and sets which of its
 * base handlers make a sound. Awake subscribes to the tile and battle events before calling the
 * base Awake, and OnDestroy removes the same subscriptions before calling the base OnDestroy. Each
 * handler sends one named event with PLAY. Some overrides send an event several times, and a few
 * are left empty. Blocker regeneration goes through a one-frame coroutine, so several
 * regenerations in the same frame give a single sound.
 */
using UnityEngine;
using System.Collections;
using ElmeNex.Core.Utils;

public class SwGameplayAudioEventsBroadcaster:GameplayAudioEventsBroadcaster
{
	public string[] directionalAudioEvents;

	/// <summary>
	/// Shared by every WaitAndListenThisFrame coroutine; it is true while one coroutine is waiting
	/// to send its sound.
	/// </summary>
	protected bool audioFlag;
	
	protected override void Awake ()
	{
		QuickSandBlockerTile.OnQuickSandTileDestroyed += HandleOnQuickSandTileDestroyed;
		SurpriseBlockerTile.OnSurpriseBlockerTileDestroyed += HandleOnSurpriseBlockerTileDestroyed;
		MetalGemBlockerTile.OnMetalGemBlockerTileDestroyed += HandleOnMetalGemBlockerTileDestroyed;
		BlockerTile.OnHasBlockerRegenerated += HandleOnHasBlockerRegenerated;
		BattleController.OnTurnChanged += HandleOnTurnChanged;
		base.Awake ();
	}
	
	private void HandleAction (MetalGemBlockerTile obj)
	{

	}

	protected override void OnDestroy()
	{
		QuickSandBlockerTile.OnQuickSandTileDestroyed -= HandleOnQuickSandTileDestroyed;
		SurpriseBlockerTile.OnSurpriseBlockerTileDestroyed -= HandleOnSurpriseBlockerTileDestroyed;
		MetalGemBlockerTile.OnMetalGemBlockerTileDestroyed -= HandleOnMetalGemBlockerTileDestroyed;
		BlockerTile.OnHasBlockerRegenerated -= HandleOnHasBlockerRegenerated;
		BattleController.OnTurnChanged -= HandleOnTurnChanged;
		base.OnDestroy();
	}

	private void HandleOnQuickSandTileDestroyed(QuickSandBlockerTile obj)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_QuickSand_Destroyed", MasterSoundManager.EventOption.PLAY);
	}
	
	private void HandleOnSurpriseBlockerTileDestroyed(SurpriseBlockerTile obj)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_SurpriseBlocker_Destroyed", MasterSoundManager.EventOption.PLAY);
	}
	
	private void HandleOnMetalGemBlockerTileDestroyed(MetalGemBlockerTile obj)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_MetalGemBlocker_Destroyed", MasterSoundManager.EventOption.PLAY);
	}
	
	private void HandleOnHasBlockerRegenerated(BlockerTile obj)
	{
		StartCoroutine(WaitAndListenThisFrame("Board_Effect_RegenerateSand_Quicksand"));
	}

	/// <summary>
	/// The first call sets the flag, waits one frame, sends the event and clears the flag. Calls
	/// made while the flag is set only wait a frame and send nothing. For example, three blockers
	/// regenerating in one frame give one sound.
	/// </summary>
	protected IEnumerator WaitAndListenThisFrame(string audioEvent)
	{
		if(!audioFlag)
		{
			audioFlag = true;
			yield return null;
			AudioEventsBroadcaster.SendAudioEvent(audioEvent, MasterSoundManager.EventOption.PLAY);
			audioFlag = false;
		}
		else
		{
			yield return null;
		}								
	}
	
	/// <summary>
	/// Maps 1 to 5 onto tile type names, so 3 gives "Dimonds". Any other value gives an empty
	/// string.
	/// </summary>
	protected string ConvertTileTypeIntToTileTypeString(int type)
	{
		string cellType = string.Empty;
		switch (type)
		{
			case 1:
				cellType = AbstractTile.TileType.Circles.ToString();
				break;
			case 2:
				cellType = AbstractTile.TileType.Cube.ToString();
				break;
			case 3:
				cellType = AbstractTile.TileType.Dimonds.ToString();
			break;
			case 4:
				cellType = AbstractTile.TileType.Donuts.ToString();
			break;
			case 5:
				cellType = AbstractTile.TileType.Cross.ToString();
			break;
			default:
			break;
		}
		return cellType;
	}
	
	private void HandleOnTurnChanged (BattleController.TurnStates state)
	{
		AudioEventsBroadcaster.SendAudioEvent("UI_ChangeTurn", MasterSoundManager.EventOption.PLAY);
	}

	protected override void HandleOnDirectionalWithDirectionalDestroyed(AbstractTile directionalOne, AbstractTile directionalTwo)
	{
		// The same event is sent twice in a row, so the sound is asked for twice.
		AudioEventsBroadcaster.SendAudioEvent("Board_DirectionalActivate", MasterSoundManager.EventOption.PLAY);
		AudioEventsBroadcaster.SendAudioEvent("Board_DirectionalActivate", MasterSoundManager.EventOption.PLAY);
	}
	
	protected override void HandleOnCBombCBombDestroyed()
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_ColorBombColorBombDestroyed", MasterSoundManager.EventOption.PLAY);
	}
	
	protected override void HandleOnDirectWithBombDestroyed()
	{
		// Sends the same directional event six times.
		for(int i = 0; i < 6; i++)
			AudioEventsBroadcaster.SendAudioEvent("Board_DirectionalActivate", MasterSoundManager.EventOption.PLAY);
	}
	
	protected override void HandleOnUserTilesSwitchBad(AbstractTile arg1, AbstractTile arg2)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_Switch_Back", MasterSoundManager.EventOption.PLAY);
	}
	
	protected override void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_Switch_Forward", MasterSoundManager.EventOption.PLAY);
	}
	
	/// <summary>
	/// These overrides are empty and do not call the base, so this class sends nothing for fall
	/// completion, match destruction, win or loss.
	/// </summary>
	protected override void HandleOnCompletedFall()
	{
	}
	
	protected override void HandleOnDestroyLastFoundMatches()
	{
	}
	
	protected override void HandleOnWinGame()
	{
	}
	
	protected override void HandleOnLoseGame()
	{
	}
	
	protected override void HandleOnBoardShuffleRequired()
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_BoardShuffleRequired", MasterSoundManager.EventOption.PLAY);
	}
	
	protected override void HandleOnTileBounced(TileBounceEffect bounce)
	{
		AudioEventsBroadcaster.SendAudioEvent("Board_TileBounced", MasterSoundManager.EventOption.PLAY);
	}
}
