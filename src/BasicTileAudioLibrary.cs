/*
 * Holds the audio event names a tile plays when it is created, activated, destroyed, matched or
 * falling. A parallel free-fall set is picked on each call whenever the board logic reports free
 * fall. Awake first fills blank free-fall names from the normal ones. It then fills any
 * still-blank names from the AutoAssignAudioEvents entries whose type matches this tile. Playback
 * goes through AudioEventsBroadcaster, and when playAfterStartGame is set it is suppressed until
 * the game's start event.
 */
using UnityEngine;
using ElmeNex.Core.Utils;




/// <summary>
/// Basic tile audio library.
/// </summary>
public class BasicTileAudioLibrary : AbstractAudioLibrary {

	[Header("Basic Audio Clips")]
	public string created;
	public string activated;
	public string destroyed;
	public string matched;
	public string falling;
	public string freeFallCreated;
	public string freeFallActivated;
	public string freeFallDestroyed;
	public string freeFallMatched;
	public string freeFallFalling;

	/// <summary>
	/// The tile component on the same object, read for its type.
	/// </summary>
	AbstractTile tile;
	/// <summary>
	/// When MasterSoundManager has no such component this is null, and the default assignment is
	/// skipped.
	/// </summary>
	AutoAssignAudioEvents autoEvents;

	///<summery>
	/// Play sound after the initial game start. Default true.
	///</summery>
	public bool playAfterStartGame = true;
	// Flag to know when the game has started.
	bool gameStarted = false;

	protected override void Awake()
	{
		base.Awake();

		// If the game is already running, the flag is set now; otherwise it is set by the start
		// event. IsInstanceValid is tested first so Instance is only used when valid.
		if( Match3Manager.IsInstanceValid && Match3Manager.Instance.logic.isMatch3EngineGameStarted ) {
			// Game already started.
			gameStarted = true;
		}
		else {
			// Wait for the game to start.
			Match3Logic.OnStartGame += Match3Logic_OnStartGame;
		}
		
		tile = GetComponent<AbstractTile> ();

		autoEvents = MasterSoundManager.Instance.GetComponent<AutoAssignAudioEvents>();

		// This runs before AssignDefaultAudioEvents. If a normal name is blank, its free-fall copy
		// is also blank and can still be filled from the matching entry's free-fall field. For
		// example, created "A" with a blank freeFallCreated yields "A".
		freeFallCreated   = string.IsNullOrEmpty( freeFallCreated   ) ? created   : freeFallCreated;
		freeFallActivated = string.IsNullOrEmpty( freeFallActivated ) ? activated : freeFallActivated;
		freeFallDestroyed = string.IsNullOrEmpty( freeFallDestroyed ) ? destroyed : freeFallDestroyed;
		freeFallMatched   = string.IsNullOrEmpty( freeFallMatched   ) ?matched    : freeFallMatched;
		freeFallFalling   = string.IsNullOrEmpty( freeFallFalling   ) ? falling   : freeFallFalling;

		AssignDefaultAudioEvents();
	}

	void Match3Logic_OnStartGame (int obj)
	{
		gameStarted = true;
		// Unsubscribes after the first start, so later start events have no effect here.
		Match3Logic.OnStartGame -= Match3Logic_OnStartGame;
	}

	public void ReproduceMatchAudio()
	{
		// The choice is made on each call, so a switch into free fall mid-level affects the next
		// sound.
		ReproduceAudio( Match3Manager.Instance.logic.IsFreeFall ? freeFallMatched : matched );
	}

	public void ReproduceFallAudio()
	{
		ReproduceAudio( Match3Manager.Instance.logic.IsFreeFall ? freeFallFalling : falling );
	}
	
	public void ReproduceCreatedAudio()
	{
		ReproduceAudio( Match3Manager.Instance.logic.IsFreeFall ? freeFallCreated   : created );
	}

	public void ReproduceActivatedAudio()
	{
		ReproduceAudio( Match3Manager.Instance.logic.IsFreeFall ? freeFallActivated : activated );
	}

	public void ReproducDestroyedAudio()
	{
		ReproduceAudio( Match3Manager.Instance.logic.IsFreeFall ? freeFallDestroyed : destroyed );
	}

	protected void ReproduceAudio( string audioEvent )
	{
		// With playAfterStartGame false, sounds play even before the game starts.
		if( playAfterStartGame && !gameStarted ) {
			// Do not play sound due to game has not started yet.
			return;
		}
		// A blank event name logs an error instead of sending anything.
		if( !string.IsNullOrEmpty( audioEvent ) ) {
			AudioEventsBroadcaster.SendAudioEvent( audioEvent, MasterSoundManager.EventOption.PLAY, null );
		}
		else {
			LogError( "ReproduceAudio" );
		}
	}

	void AssignDefaultAudioEvents()
	{
		if (autoEvents == null)
		{
			return;
		}

		// Only entries with this tile's type apply, and only to slots still blank, so the first
		// non-blank match wins.
		int tileType = tile.GetTileType();

		if (autoEvents != null)
		{
			foreach (AutoAssignAudioEvents.BasicTileAudioHack event2 in autoEvents.specialTilesAudioEvents)
			{
				if (event2.tileType.Equals(tileType))
				{
					created   = (string.IsNullOrEmpty (created  ) ? event2.created   : created);
					activated = (string.IsNullOrEmpty (activated) ? event2.activated : activated);
					destroyed = (string.IsNullOrEmpty (destroyed) ? event2.destroyed : destroyed);
					matched   = (string.IsNullOrEmpty (matched  ) ? event2.matched   : matched);
					falling   = (string.IsNullOrEmpty (falling  ) ? event2.falling   : falling);

					freeFallCreated   = (string.IsNullOrEmpty (freeFallCreated  ) ? event2.freeFallCreated   : freeFallCreated);
					freeFallActivated = (string.IsNullOrEmpty (freeFallActivated) ? event2.freeFallActivated : freeFallActivated);
					freeFallDestroyed = (string.IsNullOrEmpty (freeFallDestroyed) ? event2.freeFallDestroyed : freeFallDestroyed);
					freeFallMatched   = (string.IsNullOrEmpty (freeFallMatched  ) ? event2.freeFallMatched   : freeFallMatched);
					freeFallFalling   = (string.IsNullOrEmpty (freeFallFalling  ) ? event2.freeFallFalling   : freeFallFalling);
				}
			}
		}
	}
}
