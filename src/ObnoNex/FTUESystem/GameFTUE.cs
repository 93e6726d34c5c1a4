/*
 * Applies per-level first-time-user tweaks to a match-3 game once a level has loaded. SceneLoaded
 * subscribes HandleOnLevelLoaded to Match3Logic.OnLevelLoaded, and SceneUnloaded or Destroy
 * removes it. On each load the handler runs every tweak through CheckTweak, which compares it with
 * the BlackBoard's current chapter and level. ExecuteTweak then maps each passing tweak's
 * gameCondition to a coroutine started on the owner. Each coroutine polls once per frame until the
 * singletons it needs exist, then changes one game, UI or score setting using string arguments
 * from gameTweak.parameters.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Core.Json;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.FTUESystem
{
	public class GameFTUE : AbstractFTUE
	{

		/// <summary>
		/// Checked in list order on every level load; kept as the reference the constructor
		/// received.
		/// </summary>
		private List<FTUEGameTweak> gameTweaks;

		/// <summary>
		/// Used here only as the host that runs the tweak coroutines.
		/// </summary>
		private FTUEController owner;

		/// <summary>
		/// Subscribes to nothing; tweaks fire only after SceneLoaded has been called.
		/// </summary>
		public GameFTUE( FTUEController owner, List<FTUEGameTweak> gameTweaks )
		{
			this.gameTweaks = gameTweaks;
			this.owner = owner;
		}

        //--------------------------------------------
        // PUBLIC METHODS
        //--------------------------------------------

        #region " PUBLIC METHODS "

		public override void SceneLoaded( string scene )
		{
			// Calling this twice without an unload adds the handler twice, so each matching tweak
			// would start twice per level load.
			Match3Logic.OnLevelLoaded += HandleOnLevelLoaded;
		}

		public override void SceneUnloaded( string scene )
		{
			Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		}

		public override void Destroy()
		{
			// Repeats the unsubscribe so the handler is detached even when SceneUnloaded was not
			// called first.
			Match3Logic.OnLevelLoaded -= HandleOnLevelLoaded;
		}

		#endregion

        //--------------------------------------------
        // PRIVATE METHODS
        //--------------------------------------------

        #region " PRIVATE METHODS "

		protected override bool CheckTweak( ValidationData data )
		{
			// Check FTUE Condition
			if( data.chapterName != Singleton<BlackBoard>.Instance.chapterName )
			{
				// The chapter must match before any level filter is considered.
				return false;
			}

			// Exact match: with levelNumber 3, only level 3 passes.
			if( data.isOnlyOne && Singleton<BlackBoard>.Instance.LevelNumber == data.levelNumber )
			{
				return true;
			}

			// Inclusive upper bound: with levelNumber 5, levels 5 and below pass.
			if( data.isUntil && Singleton<BlackBoard>.Instance.LevelNumber <= data.levelNumber )
			{
				return true;
			}

			// Inclusive range: fromLevel 2 and levelNumber 4 pass levels 2, 3 and 4; if fromLevel
			// is greater than levelNumber, no level passes. When several flags are set, the tweak
			// passes if any one test succeeds.
			if( data.isRanged && Singleton<BlackBoard>.Instance.LevelNumber >= data.fromLevel && Singleton<BlackBoard>.Instance.LevelNumber <= data.levelNumber )
			{
				return true;
			}

			// With no flag set, the tweak applies to every level of the chapter.
			if( data.isRanged == false && data.isUntil == false && data.isOnlyOne == false )
			{
				return true;
			}

			// Reached when at least one flag is set but none of their tests passed.
			return false;
		}

		/// <summary>
		/// Called when all information is loaded: board, resolution, top panel, bottom panel, etc.
		/// </summary>
		private void HandleOnLevelLoaded()
			{
			// StartCoroutine runs each coroutine synchronously up to its first yield. When the
			// singletons already exist, a tweak is applied inside this loop, in list order.
			for( int i = 0, c = gameTweaks.Count ; i < c ; ++i )
			{
				if( CheckTweak( gameTweaks[ i ].validationData ) )
				{
					ExecuteTweak( gameTweaks[ i ] );
				}
			}
		}

		// Add here new filters if new gameplay related FTUE tweaks are needed.
		private void ExecuteTweak( FTUEGameTweak gameTweak )
		{
			// An enum value without a case here is skipped silently.
			switch( gameTweak.gameCondition )
			{
				case FTUEGameCondition.MultiplierBlockedToOne :
					owner.StartCoroutine( MultiplierBlockedToOne( gameTweak ) );
					break;
				case FTUEGameCondition.HideWinPopup :
					owner.StartCoroutine( HideWinPopup( gameTweak ) );
					break;
				case FTUEGameCondition.GiveNStars :
					owner.StartCoroutine( GiveNStars( gameTweak ) );
					break;
				case FTUEGameCondition.ForceSquareHints :
					owner.StartCoroutine( ForceSquareHints( gameTweak ) );
					break;
				case FTUEGameCondition.HidePowerUps :
					owner.StartCoroutine( HidePowerUps( gameTweak ) );
					break;
				case FTUEGameCondition.HidePausePopup :
					owner.StartCoroutine( HidePausePopup( gameTweak ) );
					break;
				case FTUEGameCondition.HideObjectivePanel :
					owner.StartCoroutine( HideObjectivePanel( gameTweak ) );
					break;
				case FTUEGameCondition.CancelShowGameUI :
					owner.StartCoroutine( CancelShowGameUI( gameTweak ) );
					break;
				case FTUEGameCondition.OverrideSendSpecifictTileToUI :
					owner.StartCoroutine( OverrideSendSpecifictTileToUI( gameTweak ) );
					break;
				case FTUEGameCondition.DisableFreeFallAtTheEnd :
					owner.StartCoroutine( DisableFreeFallAtTheEnd( gameTweak ) );
					break;
				case FTUEGameCondition.ChangeHintsPriority :
					owner.StartCoroutine( ChangeHintsPriority( gameTweak ) );
					break;
				case FTUEGameCondition.CustomExitAfterWin :
					owner.StartCoroutine( CustomExitAfterWin( gameTweak ) );
					break;
				case FTUEGameCondition.HideBoardAfterFreeFall :
					owner.StartCoroutine( HideBoardAfterFreeFall( gameTweak ) );
					break;
			}
		}

		private IEnumerator MultiplierBlockedToOne( FTUEGameTweak gameTweak )
		{
			// Waits on the scene manager's loaded flag rather than on SWGame, unlike most tweaks
			// below.
			while( !Singleton<DordaTo>.Instance.sceneManager.IsGameLoaded )
			{
				yield return null;
			}

			// Caps the score multiplier, so chained matches score as if unmultiplied.
			Singleton<Match3Manager>.Instance.scoreSystem.MaxMultiplier = 1;

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: Multiplier Score to One", Color.green );
			}
		}

		private IEnumerator HideWinPopup( FTUEGameTweak gameTweak )
		{
			//try to avoid nullpointers
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			// SWGame can exist before its UI is assigned, so the UI is awaited separately before
			// it is used.
			while( Singleton<SWGame>.Instance.UI == null )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: Avoid Win Popup", Color.green );
			}

			// Only sets a flag; the UI decides later whether to skip the win popup.
			Singleton<SWGame>.Instance.UI.avoidWinPopup = true;
		}

		private IEnumerator GiveNStars( FTUEGameTweak gameTweak )
		{
			//try to avoid nullpointers
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: Give N Stars:  " + gameTweak.parameters[ 0 ], Color.green );
			}

			// parameters[0] must be an integer string; for example "2" calls OverrideStars(2). A
			// missing or non-numeric entry throws, which ends the coroutine without applying the
			// tweak.
			Singleton<SWGame>.Instance.Logic.endingGameState.OverrideStars( int.Parse( gameTweak.parameters[ 0 ] ) );
		}

		private IEnumerator ForceSquareHints( FTUEGameTweak gameTweak )
		{
			while( !Singleton<DordaTo>.Instance.sceneManager.IsGameLoaded )
			{
				yield return null;
			}
			
			// Makes no change to the game; it only reports an error once the game has loaded.
			Debug.LogError("ForceSquareHints logic is deprecated, and unactive. Use the DisableHints GameTweek for this");
		}
		private IEnumerator HidePowerUps( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			while( Singleton<SWGame>.Instance.UI == null )
			{
				yield return null;
			}

			// Exits early when the player owns any power-up, so the bottom bar is hidden only for
			// players with none.
			if( Singleton<DordaTo>.Instance.memoryCard.items.powerUps.GetAllPowerUps().Count != 0 )
			{
				yield break;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: HidePowerUps ", Color.green );
			}

			// Nothing in this class re-enables the container afterwards.
			Singleton<SWGame>.Instance.UI.bottomContainer.SetActive( false );
		}

		private IEnumerator HidePausePopup( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			while( Singleton<SWGame>.Instance.UI == null )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: HidePausePopup ", Color.green );
			}

			// UnityEngine's Object.Destroy takes effect at the end of the frame. Clearing the
			// field at once means code that checks it for null treats the pause button as gone
			// straight away.
			Object.Destroy( Singleton<SWGame>.Instance.UI.pausebuttonContainer );
			Singleton<SWGame>.Instance.UI.pausebuttonContainer = null;
		}

		private IEnumerator HideObjectivePanel( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: HideObjectivePanel ", Color.green );
			}

			// Board count for the hide, parsed from an integer string such as "2"; a bad value
			// throws before the call below.
			int numBoards = int.Parse( gameTweak.parameters[ 0 ] );

			//--------------------------------------------
			// LOGIC
			//--------------------------------------------

			Singleton<SWGame>.Instance.Logic.HideObjectivePanelUntilBoard( numBoards );
		}

		private IEnumerator CancelShowGameUI( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			while( Singleton<SWGame>.Instance.UI == null )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: CancelShowGameUI ", Color.green );
			}

			// Cancels showing the game UI first. Because this call comes before the parse, a bad
			// parameter still leaves it cancelled, but the board-limited hide is never set up.
			Singleton<SWGame>.Instance.UI.CancelShowGameUI( true );
			int numBoards = int.Parse( gameTweak.parameters[ 0 ] );

			//--------------------------------------------
			// LOGIC
			//--------------------------------------------

			Singleton<SWGame>.Instance.Logic.HideGameUiUntilBoard( numBoards );
		}

		private IEnumerator OverrideSendSpecifictTileToUI( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			while( Singleton<SWGame>.Instance.UI == null )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: OverrideSendSpecifictTileToUI ", Color.green );
			}

			// Expects three float strings in this order: pop-out speed, travel-to-UI speed and
			// scale speed. float.Parse uses the current culture's decimal separator.
			TravelToUISpeeds uiSpeed = new TravelToUISpeeds();
			uiSpeed.popOutAnimSpeed = float.Parse( gameTweak.parameters[ 0 ] );
			uiSpeed.travelToUiAnimSpeed = float.Parse( gameTweak.parameters[ 1 ] );
			uiSpeed.scaleAnimSpeed = float.Parse( gameTweak.parameters[ 2 ] );

			Singleton<SWGame>.Instance.UI.OverrideSpecificTileToUI( uiSpeed );
		}

		private IEnumerator DisableFreeFallAtTheEnd( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: DisableFreeFall ", Color.green );
			}

			//--------------------------------------------
			// LOGIC
			//--------------------------------------------

			Singleton<SWGame>.Instance.Logic.endingGameState.DisableFreeFall( float.Parse( gameTweak.parameters[ 0 ] ) );
		}

		private IEnumerator ChangeHintsPriority( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: DisableHints ", Color.green );
			}

			// Passes every parameter, in order, to the matches controller as a new list.
			Singleton<Match3Manager>.Instance.matchesController.ModifyTemporarillyPossibleMatchedFinderPriorities( gameTweak.parameters.ToList() );
		}

		private IEnumerator CustomExitAfterWin( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: CustomExitAfterWin ", Color.green );
			}

			// Only sets a mode on SWGame; the exit itself happens inside SWGame after the win.
			Singleton<SWGame>.Instance.SetCustomExit();
		}

		private IEnumerator HideBoardAfterFreeFall( FTUEGameTweak gameTweak )
		{
			while( Singleton<SWGame>.IsInstanceValid == false )
			{
				yield return null;
			}

			if( Singleton<DebugController>.IsInstanceValid && Singleton<DebugController>.Instance.ShowLogs( "FTUE Tweak" ) )
			{
				Debug.Log( "FTUE Tweak: HideBoardAfterFreeFall ", Color.green );
			}

			// Like the custom exit, this only sets a flag that SWGame acts on after the
			// end-of-level free fall.
			Singleton<SWGame>.Instance.SetHideBoardAfterFreeFall();
		}
		#endregion

        //--------------------------------------------
        // INNER CLASSES | ENUMS
        //--------------------------------------------

        #region " INNER CLASSES | ENUMS "

		public enum FTUEGameCondition
		{
			/// <summary>
			/// Each value needs a matching case in ExecuteTweak. Declaration order sets the
			/// underlying integers, starting at 0.
			/// </summary>
			MultiplierBlockedToOne,
			HideWinPopup,
			GiveNStars,
			ForceSquareHints,
			HidePowerUps,
			HidePausePopup,
			HideObjectivePanel,
			CancelShowGameUI,
			OverrideSendSpecifictTileToUI,
			DisableFreeFallAtTheEnd,
			ChangeHintsPriority,
			CustomExitAfterWin,
			HideBoardAfterFreeFall,
		}

		#endregion

	}
}
