/*
 * Drives a match-3 board automatically for testing. Once the board is shown, it locks the win and
 * lose conditions, forces a time scale and starts listening for stable-board events. Each stable
 * board starts a coroutine that waits until no switch group is running and tile input is enabled.
 * It then either launches groups of switches or, once the total-switch or elapsed-time limit is
 * reached, stops listening. A switch is either a random swap of a moveable tile with a neighbour
 * or a move taken from the possible matches the matches controller reports, filtered so one group
 * does not reuse tiles. Shared counters track switches per stable cycle and in total, and
 * isDoingSwitches keeps cycles from overlapping.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ElmeNex.Core.Utils;

public class SWAutoMatcherTester : MonoBehaviour
{
	/// <summary>
	/// Possible matches already picked in the current switch group. PossibleMatchChooser adds each
	/// pick and drops later candidates that share a tile with any of them. SwitcherControl clears
	/// it after every group.
	/// </summary>
	List<PossibleMatch> chosenPossibleMatches;

	[Tooltip( "Cantidad de SWITCHES DE TESTEO que hace antes de pararse para permitir la estabilizacion del tablero")]
	public int switchesBeforeStoppingForStableBoard;
	[Tooltip( "Cantidad de SWITCHES DE TESTEO que hace antes de permitir que se gane o pierda el tablero")]
	public int switchesBeforeTheGameCanBeEnded;
	[Tooltip( "Cantidad de SEGUNDOS que deben pasar antes de permitir que se gane o pierda el tablero")]
	public float secondsBeforeTestCanFinish = 180;

	[Tooltip( "Permite ganar cuando haya hecho todos los SWITCHES DE TESTEO")]
	public bool canWinOnTestEnd;
	[Tooltip( "Permite perder cuando haya hecho todos los SWITCHES DE TESTEO")]
	public bool canLoseOnTestEnd;

	[Tooltip( "Tiempo entre el lanzamiento de SWITCHES DE TESTEO y el siguiente lanzamiento de SWITCHES DE TESTEO")]
	public float timeBetweenSwitchesGroup = 0.1f;
	[Tooltip( "Numero maximo de SWITCHES DE TESTEO que puede lanzar a la vez")]
	public int maxSwitchesAtTheSameTime;
	[Tooltip( "La posibilidad de que el SWITCH DE TESTEO que intente hacer sea uno fallido (Si ocurre switch falso, el resto de posibilidades se ignoran)")]
	[Range( 0, 100)]
	public float chanceToDoFailSwitch;
	[Tooltip( "La posibilidad de que los matches que intente hacer involucren trigger tiles")]
	[Range( 0, 100)]
	public float chanceToIncludeTriggers;

	[Tooltip( "Velocidad del juego (Usar para testeos mas rapidos)")]
	public float forcedTimeScale = 1f;

	[Tooltip( "Si es marcado pone a prueba el collider del tile a swaper")]
	public bool testColliderOfTileToSwap;
	[Tooltip( "Si es marcado pone a prueba los colliders de todos los tiles cuando se estabiliza el tablero")]
	public bool testCollidersOfAllTilesOnStableBoard;

	[Tooltip( "Si es marcado deshabilita todos las mascaras de los spawners")]
	public bool disableSpawnersMasks;

	/// <summary>
	/// Reset to zero by LogicChain on each stable board and compared against
	/// switchesBeforeStoppingForStableBoard to end a switch cycle.
	/// </summary>
	int currentSwitchesSinceStableBoard;
	/// <summary>
	/// Never reset, so it spans the whole run and is compared against
	/// switchesBeforeTheGameCanBeEnded.
	/// </summary>
	int currentTotalSwitches;
	/// <summary>
	/// Real-time moment the board was shown, the base for every elapsed-seconds check.
	/// </summary>
	float initialTimeOnStart;
	float currentTotalSeconds;
	/// <summary>
	/// Set while a SwitcherControl coroutine runs; LogicChain spins until it is cleared.
	/// </summary>
	bool isDoingSwitches;
	/// <summary>
	/// A value of -1 means the time scale was never overridden, so OnDestroy restores it only after
	/// HandleOnShowBoard has stored a real value.
	/// </summary>
	float originalTimeScale = -1f;

	#region Callbacks
	void Awake()
	{
		chosenPossibleMatches = new List<PossibleMatch>();
		currentSwitchesSinceStableBoard = 0;
		isDoingSwitches = false;
		currentTotalSwitches = 0;
		currentTotalSeconds = 0f;
		// Only the show-board event is subscribed here; the stable-board handler is added in
		// HandleOnShowBoard so no switching starts before the start time and time scale are set.
		Match3Logic.OnShowBoard += HandleOnShowBoard;
	}
	void OnDestroy()
	{
		if( originalTimeScale >= 0f)
			Time.timeScale = originalTimeScale;
		// Both handlers are removed, since the stable-board one may still be attached if the run
		// ended before its own unsubscribe.
		Match3Logic.OnStableBoard -= HandleOnStableBoard;
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
	}
	#endregion

	#region Eventos
	void HandleOnStableBoard()
	{
		// A new LogicChain starts on each stable board; it waits on its own if a previous switch
		// group is still running.
		StartCoroutine( LogicChain());

		if( testCollidersOfAllTilesOnStableBoard)
			TestAllTileColliders();
	}
	void HandleOnShowBoard( float arg1, float arg2)
    {
		if( Singleton<Match3Manager>.IsInstanceValid)
		{
			Singleton<Match3Manager>.Instance.WinConditions.Lock( this);
			Singleton<Match3Manager>.Instance.LoseCondition.Lock( this);
		}

		// Unscaled time keeps the time limit in real seconds. For example, with forcedTimeScale 4
		// and secondsBeforeTestCanFinish 180, the test still runs for 180 real seconds.
		initialTimeOnStart = Time.unscaledTime;
		// Stored so OnDestroy can put the time scale back.
		originalTimeScale = Time.timeScale;
		Time.timeScale = forcedTimeScale;
		
		Match3Logic.OnStableBoard += HandleOnStableBoard;
    }
	#endregion

	#region Logica
	System.Collections.IEnumerator LogicChain()
	{
		while( isDoingSwitches || !Singleton<Match3Manager>.Instance.tileSwitchInput.IsInputEnabled())
			yield return null;

		currentSwitchesSinceStableBoard = 0;
		currentTotalSeconds = Time.unscaledTime - initialTimeOnStart;
		// Either limit ends the run. For example, with limits of 50 switches and 180 seconds,
		// reaching 50 switches at 60 seconds already takes the else branch.
		if( currentTotalSwitches < switchesBeforeTheGameCanBeEnded &&
			currentTotalSeconds < secondsBeforeTestCanFinish)
		{
			StartCoroutine( SwitcherControl());
		}
		else
		{
			WinLoseUnlockerControl();
			// Without this handler no further LogicChain starts, so the test stops switching.
			Match3Logic.OnStableBoard -= HandleOnStableBoard;
		}
	}

	System.Collections.IEnumerator SwitcherControl()
	{
		// Pooled list that FindPossibleMatches refills by ref before each match switch.
		List<PossibleMatch> allPossibleMatches = GenericListPool<PossibleMatch>.GetList();
		isDoingSwitches = true;
		// The integer Random.Range excludes its upper bound, so a max of 3 gives 1, 2 or 3
		// switches per group. The count is chosen once and reused for every group in this call.
		int ammountOfSwitchesForThisIteration = UnityEngine.Random.Range( 1, maxSwitchesAtTheSameTime+1);

		// Both launchers increment currentSwitchesSinceStableBoard, and that count is what ends
		// this loop.
		while( currentSwitchesSinceStableBoard < switchesBeforeStoppingForStableBoard)
		{
			for( int i = 0; i < ammountOfSwitchesForThisIteration; i++)
			{
				// The roll must land above 100 minus the chance. For example, a chance of 20
				// succeeds for rolls above 80, about one time in five, and a chance of 0 never
				// succeeds.
				if( UnityEngine.Random.Range( 0f, 100f) > 100 - chanceToDoFailSwitch)
				{
					LaunchRandomSwitch();
				}
				else
				{
					if( Singleton<Match3Manager>.IsInstanceValid)
						Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches( ref allPossibleMatches, true);
					
					if( allPossibleMatches == null)
						continue;

					bool switchSucceded = false;
					// Each tried candidate is removed from the list, so the chooser eventually
					// returns null and breaks out if no move succeeds.
					while( !switchSucceded)
					{
						PossibleMatch chosenPossibleMatch = PossibleMatchChooser( allPossibleMatches);

						if( chosenPossibleMatch == null)
							break;
						switchSucceded = LaunchMatchSwitch( chosenPossibleMatch);

						// Removed even on success, so the same candidate is not picked again in
						// this group.
						allPossibleMatches.Remove( chosenPossibleMatch);
					}
				}
			}

			// Clearing the picks lets the next group reuse tiles touched by this one.
			chosenPossibleMatches.Clear();
			// WaitForSeconds runs on scaled time, so with a time scale of 2 a 0.1 second gap lasts
			// about 0.05 real seconds.
			yield return new WaitForSeconds( timeBetweenSwitchesGroup);
			currentTotalSeconds = Time.fixedTime - initialTimeOnStart;
			// The group loop leaves early only when both the total-switch and the time limits have
			// been reached.
			if( currentTotalSwitches >= switchesBeforeTheGameCanBeEnded &&
				currentTotalSeconds >= secondsBeforeTestCanFinish)
			{
				break;
			}
		}

		// Clearing the flag lets a waiting LogicChain go on.
		isDoingSwitches = false;
	}

	void WinLoseUnlockerControl()
	{
		if( !Singleton<Match3Manager>.IsInstanceValid)
			return;

		if( canWinOnTestEnd)
		{
		}
		if( canLoseOnTestEnd)
		{
		}
	}
	#endregion



	#region Logica de eleccion de Possible Matches
	/// <summary>
	/// Splits candidates into those with and without trigger tiles, removes earlier picks of this
	/// group and any candidate overlapping them, then draws by chanceToIncludeTriggers with
	/// fallbacks. A drawn candidate is rejected if it is no longer valid, and the accepted one is
	/// recorded. Returns null when nothing is left.
	/// </summary>
	PossibleMatch PossibleMatchChooser( List<PossibleMatch> possibleMatchesCollection)
	{
		bool containsTriggers = false;
		PossibleMatch newChosenPossibleMatch = null;
		PossibleMatch chosenPossibleMatch = null;
		List<PossibleMatch> possibleMatchesWithoutTriggers = new List<PossibleMatch>();
		List<PossibleMatch> possibleMatchesWithTriggers = new List<PossibleMatch>();
		bool foundValidMatch = false;

		#region Particionamos las opciones separando en 2 grupos: Posibles Matches con Triggers y sin Triggers
		for( int i = 0; i < possibleMatchesCollection.Count; i++)
		{
			newChosenPossibleMatch = possibleMatchesCollection[i];
			containsTriggers = false;

			// A single TriggerTile among the matcheable tiles puts the whole candidate in the
			// trigger group.
			foreach( AbstractTile abstractTileInMatch in newChosenPossibleMatch.matcheableTiles)
			{
				if( abstractTileInMatch is TriggerTile)
				{
					containsTriggers = true;
				}
			}

			if( containsTriggers)
			{
				possibleMatchesWithTriggers.Add( newChosenPossibleMatch);
			}
			else
			{
				possibleMatchesWithoutTriggers.Add( newChosenPossibleMatch);
			}
		}
		#endregion

		#region Nos sacamos de encima todas las posibles cosas que no deseamos de la lista y la lista anterior
		// For every earlier pick, the pick itself, null entries and candidates sharing a tile with
		// it are dropped. This includes the tile being moved into, so two switches in one group
		// never touch the same tile.
		foreach( PossibleMatch oldChosenPossibleMatch in chosenPossibleMatches)
		{
			if( possibleMatchesWithTriggers.Contains( oldChosenPossibleMatch))
				possibleMatchesWithTriggers.Remove( oldChosenPossibleMatch);

			if( possibleMatchesWithoutTriggers.Contains( oldChosenPossibleMatch))
				possibleMatchesWithoutTriggers.Remove( oldChosenPossibleMatch);
			
			// Backward iteration keeps RemoveAt from skipping the element that shifts into the
			// freed index.
			for( int i = possibleMatchesWithTriggers.Count-1; i >= 0; i--)
			{
				if( possibleMatchesWithTriggers[i] == null ||
					PossibleMatchesShareTiles( oldChosenPossibleMatch, possibleMatchesWithTriggers[i]))
				{
					possibleMatchesWithTriggers.RemoveAt( i);
				}
			}

			for( int i = possibleMatchesWithoutTriggers.Count-1; i >= 0; i--)
			{
				if( possibleMatchesWithoutTriggers[i] == null ||
					PossibleMatchesShareTiles( oldChosenPossibleMatch, possibleMatchesWithoutTriggers[i]))
				{
					possibleMatchesWithoutTriggers.RemoveAt( i);
				}
			}
		}
		#endregion

		while( !foundValidMatch)
		{
			#region Elegimos la opcion a usar en base a la lista depurada y al porcentaje de chance de que ocurran triggers
			// The trigger group is used when the roll passes and it is not empty. Otherwise the
			// non-trigger group is used, then the trigger group as a last resort. With a chance of
			// 0, trigger candidates are picked only when no non-trigger one remains.
			if( UnityEngine.Random.Range( 0f, 100f) > 100 - chanceToIncludeTriggers &&
				possibleMatchesWithTriggers.Count > 0)
			{
				chosenPossibleMatch = possibleMatchesWithTriggers[UnityEngine.Random.Range( 0, possibleMatchesWithTriggers.Count)];
			}
			else if( possibleMatchesWithoutTriggers.Count > 0)
			{
				chosenPossibleMatch = possibleMatchesWithoutTriggers[UnityEngine.Random.Range( 0, possibleMatchesWithoutTriggers.Count)];
			}
			else if( possibleMatchesWithTriggers.Count > 0)
			{
				chosenPossibleMatch = possibleMatchesWithTriggers[UnityEngine.Random.Range( 0, possibleMatchesWithTriggers.Count)];
			}
			else
			{
				Debug.Log( "There are no possible matches right now");
				return null;
			}
			#endregion

			// Rejected candidates leave both groups, so the loop shrinks toward either a valid
			// pick or the null return.
			foundValidMatch = CheckIfPossibleMatchIsStillValid( chosenPossibleMatch);
			if( !foundValidMatch)
			{
				possibleMatchesWithTriggers.Remove( chosenPossibleMatch);
				possibleMatchesWithoutTriggers.Remove( chosenPossibleMatch);
			}
		}

		// Recorded so later calls in the same group exclude candidates overlapping this one.
		chosenPossibleMatches.Add( chosenPossibleMatch);
		return chosenPossibleMatch;
	}

	/// <summary>
	/// Two candidates overlap when any of their matcheable tiles or destination tiles is the same
	/// object under ==. Each side includes its destination from GetDestinationTile.
	/// </summary>
	bool PossibleMatchesShareTiles( PossibleMatch pMatchA, PossibleMatch pMatchB)
	{
		List<AbstractTile> tilesOfMatchA = new List<AbstractTile>();
		List<AbstractTile> tilesOfMatchB = new List<AbstractTile>();

		tilesOfMatchA.AddRange( pMatchA.matcheableTiles);
		tilesOfMatchA.Add( GetDestinationTile( pMatchA));

		tilesOfMatchB.AddRange( pMatchB.matcheableTiles);
		tilesOfMatchB.Add( GetDestinationTile( pMatchB));

		foreach( AbstractTile tileFromMatchA in tilesOfMatchA)
		{
			foreach( AbstractTile tileFromMatchB in tilesOfMatchB)
			{
				if( tileFromMatchA == tileFromMatchB)
					return true;
			}
		}

		return false;
	}

	/// <summary>
	/// A candidate counts as stale when it or any of its matcheable tiles is null. Unity's == also
	/// treats destroyed components as null, so tiles removed since the search fail this check.
	/// </summary>
	bool CheckIfPossibleMatchIsStillValid( PossibleMatch pMatch)
	{
		if( pMatch == null)
			return false;

		foreach( AbstractTile tile in pMatch.matcheableTiles)
		{
			if( tile == null)
				return false;
		}
		return true;
	}
	#endregion



	#region Manipulacion de Switches
	void LaunchRandomSwitch()
	{
		if( !Singleton<Match3Manager>.IsInstanceValid)
		{
			Debug.LogError( "Can't launch random switches");
			return;
		}

		AbstractTile tileToMove = null;
		AbstractTile neighbour = null;
		List<AbstractTile> tilesInBoard = null;

		tilesInBoard = Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard();

		// Keeps only tiles that can be matched, are user-moveable, can have a colour and sit on a
		// board piece, iterating backward so removals do not skip entries.
		for( int i = tilesInBoard.Count-1; i >= 0; i--)
		{
			if( !tilesInBoard[i].CanBeMatched || !tilesInBoard[i].IsUserMoveable || !tilesInBoard[i].canHaveColor || tilesInBoard[i].BoardPiece == null)
				tilesInBoard.RemoveAt( i);
		}

		#region Mientras no tengamos un vecino valido
		// Each failed pick is removed at the start of the next pass, so the loop ends either with
		// a moved pair or with an empty list.
		while( neighbour == null)
		{
			#region Removemos el tileToMove actual para que este while se termine si no encuentra tile que sea Moveable
			if( tileToMove != null)
			{
				tilesInBoard.Remove( tileToMove);
			}
			#endregion

			#region Si ya no hay tiles validos entonces paramos el while
			if( tilesInBoard.Count == 0)
				break;
			#endregion 

			#region Conseguimos los datos necesarios para las validaciones abajo
			tileToMove = tilesInBoard[UnityEngine.Random.Range( 0, tilesInBoard.Count)];
			neighbour = GetValidNeighbour( tileToMove);
			#endregion

			#region Validamos que no seleccionemos tiles que no puedan moverse
			// A refused move clears neighbour so the loop draws another tile.
			if( !Singleton<Match3Manager>.Instance.boardAnimations.TryToMoveTile( tileToMove, neighbour))
			{
				neighbour = null;
				continue;
			}
			else if( testColliderOfTileToSwap)
			{
				if( tileToMove != null)
					TestTileCollider( tileToMove);
				if( neighbour != null)
					TestTileCollider( neighbour);
			}
			#endregion
		}
		#endregion

		#region Si realizamos el movimiento contamos el switch
		currentSwitchesSinceStableBoard++;	// Contamos los switches por ciclo
		currentTotalSwitches++;				// Contamos los switches totales
		#endregion
	}

	/// <summary>
	/// Moves the candidate's toMoveTile one step in its direction. Counters go up only when the
	/// board accepts the move, and the result tells SwitcherControl whether to try another
	/// candidate.
	/// </summary>
	bool LaunchMatchSwitch( PossibleMatch possibleMatch)
	{
		AbstractTile tileToMove = null;

		tileToMove = possibleMatch.toMoveTile;

		if( testColliderOfTileToSwap && tileToMove != null)
			TestTileCollider( tileToMove);

		#region Movemos los tiles
		bool trySuccess;
		TileMoveDirection tileMoveDir = ConvertDirectionToMoveTileToTileMoveDirection( possibleMatch.directionToMove);
		trySuccess = Singleton<Match3Manager>.Instance.boardAnimations.TryToMoveTile( tileToMove, tileMoveDir);
		#endregion

		#region Si realizamos el movimiento contamos el switch
		if( trySuccess)
		{
			currentSwitchesSinceStableBoard++;	// Contamos los switches por ciclo
			currentTotalSwitches++;				// Contamos los switches totales
		}
		#endregion

		return trySuccess;
	}

	/// <summary>
	/// Reads the tile on the adjacent board piece in the move direction. Any other direction value
	/// leaves the result null.
	/// </summary>
	AbstractTile GetDestinationTile( PossibleMatch possibleMatch)
	{
		AbstractTile newNeighbour = null;

		switch( possibleMatch.directionToMove)
		{
		case DirectionToMoveTile.Up:
			newNeighbour = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Top.Tile;
			break;
		case DirectionToMoveTile.Right:
			newNeighbour = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Right.Tile;
			break;
		case DirectionToMoveTile.Down:
			newNeighbour = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Bottom.Tile;
			break;
		case DirectionToMoveTile.Left:
			newNeighbour = (possibleMatch.toMoveTile.BoardPiece as Match3BoardPiece).Left.Tile;
			break;
		}

		return newNeighbour;
	}

	/// <summary>
	/// The two direction enums use different names for the same sides; unmatched values fall back
	/// to Top.
	/// </summary>
	TileMoveDirection ConvertDirectionToMoveTileToTileMoveDirection( DirectionToMoveTile dir)
	{
		switch( dir)
		{
		case DirectionToMoveTile.Up: return TileMoveDirection.Top;
		case DirectionToMoveTile.Right: return TileMoveDirection.Right;
		case DirectionToMoveTile.Down: return TileMoveDirection.Bottom;
		case DirectionToMoveTile.Left: return TileMoveDirection.Left;
		}
		return TileMoveDirection.Top;
	}
	#endregion



	#region Manipulacion de Colliders
	void TestAllTileColliders()
	{
		if( !Singleton<Match3Manager>.IsInstanceValid)
		{
			Debug.LogError( "Failed test of all tiles colliders");
			return;
		}

		List<AbstractTile> tilesInBoard = Singleton<Match3Manager>.Instance.boardData.GetAllTilesInBoard();
		foreach( AbstractTile t in tilesInBoard)
		{
			if( t != null)
				TestTileCollider( t);
		}
	}

	/// <summary>
	/// Quiere decir que puedo ESCOGER ese tile con el raycast (El collider no esta siendo tapado por otro collider)
	/// </summary>
	/// <param name="tile">Tile.</param>
	void TestTileCollider( AbstractTile tile)
	{
		// Chequeamos el collider del centro del tile
		Vector3 originPoint = new Vector3( tile.transform.position.x, tile.transform.position.y, tile.transform.position.z - 10);
		// The ray starts 10 units toward negative z from the tile centre and travels up to 500
		// units along +z. The first collider it hits should belong to the tile itself.
		Ray ray = new Ray( originPoint, Vector3.forward);
		RaycastHit hit =  new RaycastHit();
		// Draws the ray in yellow for half a second so a failed check can be seen in the scene
		// view.
		Debug.DrawRay( originPoint, Vector3.forward * 500, Color.yellow, 0.5f);
		if( !Physics.Raycast( ray, out hit, 500f))
		{
			Debug.LogError( "RayCast is not hitting tiles");
		}
		AbstractTile hitedTileCheck = null;

		// After a miss, hit keeps its default empty collider, so only the error above is logged.
		if( hit.collider != null && hit.collider.gameObject != null)
			hitedTileCheck = hit.collider.gameObject.GetComponent<AbstractTile>();

		// Hitting a different tile is reported in two cases: both tiles are live, uncombined
		// triggers, or the target is not a trigger. A trigger target covered by a non-trigger,
		// destroying or combined tile is not logged.
		if( hitedTileCheck != null && hitedTileCheck != tile)
		{
			if( tile.isTrigger && !tile.isDestroying && !(tile as TriggerTile).isTriggerCombined &&
				hitedTileCheck.isTrigger && !hitedTileCheck.isDestroying && !(hitedTileCheck as TriggerTile).isTriggerCombined)
			{
				Debug.LogError( "ERROR DE COLLIDER. El collider del trigger es inaccesible y deberia serlo. Tile objetivo: " + tile + ", tile encontrado: " + hitedTileCheck);
			}
			else if( !tile.isTrigger)
			{
				Debug.LogError( "ERROR DE COLLIDER. El collider del tile es inaccesible y deberia serlo. Tile objetivo: " + tile + ", tile encontrado: " + hitedTileCheck);
			}
		}
	}

	/// <summary>
	/// Only the even indices 0, 2, 4 and 6 of neighbors are checked. Each neighbour tile must pass
	/// the same four tests as the board filter in LaunchRandomSwitch, and one qualifying tile is
	/// chosen at random, or null if none passes.
	/// </summary>
	AbstractTile GetValidNeighbour( AbstractTile srcTile)
	{
		AbstractTile newNeighbour = null;
		Match3BoardPiece srcBoardPiece = null;

		List<AbstractTile> tmpNeighbourList = new List<AbstractTile>();

		srcBoardPiece = srcTile.BoardPiece as Match3BoardPiece;

		for( int i = 0; i <= 6; i += 2) /// UP (1) + DOWN (3) + LEFT (5) + RIGHT (7) = i de 0 a 6 incremento 2
		{
			if( srcBoardPiece.neighbors[i] != null && srcBoardPiece.neighbors[i].Tile != null &&
				srcBoardPiece.neighbors[i].Tile.CanBeMatched && srcBoardPiece.neighbors[i].Tile.IsUserMoveable && srcBoardPiece.neighbors[i].Tile.canHaveColor && srcBoardPiece.neighbors[i].Tile.BoardPiece != null)
			{
				tmpNeighbourList.Add( srcBoardPiece.neighbors[i].Tile);
			}
		}

		if( tmpNeighbourList.Count > 0)
		{
			newNeighbour = tmpNeighbourList[UnityEngine.Random.Range( 0, tmpNeighbourList.Count)];
		}

		return newNeighbour;
	}
	#endregion
}
