/*
 * Runs a character that digs a tunnel down or up one board column, bumping and destroying the
 * tiles it passes and holding tile falling back until it has gone by. It hooks board show and hide
 * events at init, and the first show plays an off-screen entry dig and picks the starting
 * direction from the character's screen height. Each entry into the action state runs LogicChain:
 * pick the column with the most target tiles, dig to its first piece, step piece by piece, then
 * dig out to the exit idle point. Direction and entry/exit points are shared state that flip on
 * every run after the first, so consecutive runs alternate ends of the board. Tweens and particle
 * effects follow travelTransform, which all the animation steps move.
 */
using Core.Json.Levels.CharactersSerializer;
using DG.Tweening;
using ElmeNex.Core.Utils;
using static ElmeNex.StatesMachine.FSM;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ObnoNex.blackBoard;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ObnoNex.Game.WorldRepresentation.Characters.Conditions;
using UnityEngine;

public class TunnelThroughBoardBehaviour : AbstractBaseBehaviour
{
	[Header("References")]
	public Transform travelTransform;
	public GameObject travelParticlesPrefab;
	public GameObject entryParticlesPrefab;
	public GameObject exitParticlesPrefab;
	public bool canSearchThroughEmptyPieces;
	public bool getPathsWithBlockers;

	/// <summary>
	/// Target rules for GetPath: a tile counts if it matches any one entry, by color (optionally
	/// only Normal tiles) or by tile type.
	/// </summary>
	public List<SpecificSenderData> seekTargetsData;

	private GameObject graphicEffect;
	/// <summary>
	/// Runs of path pieces whose falling is released together once the tunnel reaches the run's
	/// last piece; entries are removed as they are released.
	/// </summary>
	private List<List<Match3BoardPiece>> dropClusters;
	/// <summary>
	/// True until the first LogicChain run, which keeps the direction set on board show; later runs
	/// invert it.
	/// </summary>
	private bool isFirstTime;
	private GameObject nightWatcherObj;
	private Transform entryIdleTransform;
	private Transform exitIdleTransform;
	private BB8ScaresNightWatcherWormAnimationBehaviour animNightwatcherBehaviour;
	private NightWatcherAloneAnimationBehaviour animNightwatcherAloneBehaviour;

	[Header("Settings")]
	public float travelTimeBetweenPieces = 0.5f;
	private List<ParticleSystem> particles = new List<ParticleSystem>();
	public float bumpScaleFactor = 1.2f;
	public float blockedPathPieceTime = 0.2f;

	public bool enterHorizontally = true;

	/// <summary>
	/// Idle point where the worm is currently parked: starts at the entry node and becomes the exit
	/// node after each run.
	/// </summary>
	public Transform toPopWormTransform { get; set; }

	public Vector3 currentEntryPiecePosition { get; set; }
	public Vector3 nextEntryPiecePosition { get; set; }

	public DirectionToMoveTile initialDirection { get; set; }
	public float initAnimDelay = 3f;

	#region Init
	/// <summary>
	/// Expects the grandparent to hold the auxiliary nodes and this object to carry one of the two
	/// animation behaviours, because nightWatcherObj and entryIdleTransform are used right after
	/// without checks.
	/// </summary>
	public override void InitComponent(AbstractCharacterSerializer jsonData, int boardNumber)
	{
		// A node whose edge is Entry becomes the entry point and any other node becomes the
		// exit. If there are several of a kind, the last one found wins.
		foreach (AuxiliarNodeForCharacters node in transform.parent.parent.GetComponentsInChildren<AuxiliarNodeForCharacters>(true))
		{
			if (node.edge == AuxiliarNodeForCharacters.Edge.Entry)
			{
				entryIdleTransform = node.transform;
			}
			else
			{
				exitIdleTransform = node.transform;
			}
		}
		toPopWormTransform = entryIdleTransform;

		base.InitComponent(jsonData, boardNumber);
		
		dropClusters = new List<List<Match3BoardPiece>>();
		isFirstTime = true;

		nextEntryPiecePosition = Vector3.zero;

		animNightwatcherBehaviour = GetComponent<BB8ScaresNightWatcherWormAnimationBehaviour>();
		animNightwatcherAloneBehaviour = GetComponent<NightWatcherAloneAnimationBehaviour>();

		if (animNightwatcherBehaviour != null)
		{
			nightWatcherObj = animNightwatcherBehaviour.nightWatcherObject;
		}
		else if(animNightwatcherAloneBehaviour != null)
		{
			nightWatcherObj = animNightwatcherAloneBehaviour.nightWatcherObject;
		}

		nightWatcherObj.transform.position = entryIdleTransform.position;
		// Removing these handlers in OnHideBoard or OnDestroy undoes this subscription; removing
		// an absent handler from a C# event does nothing.
		Match3Logic.OnShowBoard += HandleOnShowBoard;
		Match3Logic.OnHideBoard += HandleOnHideBoard;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
		Match3Logic.OnHideBoard -= HandleOnHideBoard;
		StopAllCoroutines();
	}

	/// <summary>
	/// The coroutine reaches its first wait before any digging, so initialDirection is already set
	/// when later code reads it. A character in the upper half of the UI camera's screen starts
	/// moving Down, one in the lower half Up.
	/// </summary>
	private void HandleOnShowBoard(float arg1, float arg2)
	{
		StartCoroutine(NightWatcherEntryAnimation());
		if (Singleton<SWGame>.Instance.UI.uiCamera.WorldToScreenPoint(nightWatcherObj.transform.position).y > Screen.height / 2f)
		{
			initialDirection = DirectionToMoveTile.Down;
		}
		else
		{
			initialDirection = DirectionToMoveTile.Up;
		}
	}

	/// <summary>
	/// Unsubscribing here means only board shows before the first hide trigger the entry animation.
	/// </summary>
	private void HandleOnHideBoard(float arg1, float arg2)
	{
		Match3Logic.OnShowBoard -= HandleOnShowBoard;
		Match3Logic.OnHideBoard -= HandleOnHideBoard;
	}

	public override void UpdateFromJson(AbstractCharacterSerializer jsonData, int boardNumber)
	{
		base.UpdateFromJson(jsonData, boardNumber);

		CharacterCollectSerializer characterCollectSerializer = jsonData as CharacterCollectSerializer;

		// On a fresh start at Expert difficulty the number of tiles to destroy grows by the medium
		// offset; a restart keeps the serialized count so the offset is not applied twice.
		if (!Singleton<BlackBoard>.Instance.isRestart)
		{
			BlackBoard.DifficultEnum currentdifficult = Singleton<BlackBoard>.Instance.Difficulty;
			if (currentdifficult == BlackBoard.DifficultEnum.Expert)
			{
				characterCollectSerializer.destroyTilePair.number += characterCollectSerializer.recipeOffset.mediumOffset;
			}
		}

		CharacterDestroyTilesCondition characterDestroyTilesCondition = transform.parent.GetComponent<CharacterDestroyTilesCondition>();

		characterDestroyTilesCondition .inmortal = characterCollectSerializer.isInmortal;

		if (!characterCollectSerializer.destroyTilePair.isByColor)
		{
			uICounterPanelConfigurator.uiCounterPanelData.gemIcon = characterCollectSerializer.destroyTilePair.specificTileThumbnail;
		}

		// An immortal character gives its tile pair to the collect controller; a mortal one gives
		// it to the parent's destroy condition.
		if (characterCollectSerializer.isInmortal)
		{
			CollectTilesActionController collectTilesActionController = GetComponent<CollectTilesActionController>();

			collectTilesActionController.tilePair = characterCollectSerializer.destroyTilePair;
		}
		else
		{
			characterDestroyTilesCondition.tilePair = characterCollectSerializer.destroyTilePair;
		}

		// A board without a TunnelThroughConfiguratorController is rejected with an exception
		// instead of loading.
		if (Singleton<Match3Manager>.Instance.logic.multiLevels[boardNumber].GetComponentInChildren<TunnelThroughConfiguratorController>() == null)
		{
			throw new NullReferenceException("TunnelThroughConfiguratorController doesn't exist in controllers");
		}
	}
	#endregion

	protected override void SeekTarget(List<List<AbstractTile>> candidates)
	{

	}

	/// <summary>
	/// Entering the action state starts the tunnel run through EnterActionState.
	/// </summary>
	protected override void DoAction()
	{
		ChangeStateToAction();
	}

	public override void Die()
	{
		base.Die();
		myCharacterBehaviour.Die();
		ChangeStateToDead();
	}

	#region Animations
	/// <summary>
	/// Player input stays disabled from the start of the initial delay until the dig-in finishes
	/// and the entry effect is launched.
	/// </summary>
	private IEnumerator NightWatcherEntryAnimation()
	{
		Singleton<Match3Manager>.Instance.tileSwitchInput.DisableInput(this);
		
		Vector3 wormPos = Vector3.zero;
		
		yield return new WaitForSeconds(initAnimDelay);
		
		// The character's position is taken to screen space with the middle-ground camera and back
		// to world space with the game camera, so the dig happens in the board's space.
		wormPos = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(nightWatcherObj.transform.position);
		
		Vector3 initialPos;
		// The dig starts a sixth of the screen width beyond the opposite edge: a character on the
		// right half digs in from the left, and the reverse.
		if (wormPos.x > Screen.width / 2f)
		{
			initialPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(new Vector3(-Screen.width / 6f, 0, 0));
		}
		else
		{
			initialPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(new Vector3(Screen.width + Screen.width / 6f, 0, 0));
		}
		wormPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(wormPos);
		initialPos = new Vector3(initialPos.x, wormPos.y, 0);

		Vector3 finalPos = wormPos;
		finalPos.z = 0;

		yield return StartCoroutine(LaunchDigToAnimation(initialPos, finalPos, true));

		DeactivateGraphicEffect();
		LaunchEntryExitEffect();

		Singleton<Match3Manager>.Instance.tileSwitchInput.EnableInput(this);
	}

	/// <summary>
	/// Two legs: horizontal at the current height to the first piece's column, then vertical to
	/// half a tile short of that piece. Indexes path[0], so the path must not be empty.
	/// </summary>
	private IEnumerator NightWatcherTravelToEntryPieceAnimation(List<Match3BoardPiece> path)
	{
		Vector3 initialPos = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(nightWatcherObj.transform.position);
		initialPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(initialPos);
		initialPos.z = path[0].transform.position.z;

		Vector3 finalPos = new Vector3(path[0].transform.position.x, initialPos.y, path[0].transform.position.z);

		yield return StartCoroutine(LaunchDigToAnimation(initialPos, finalPos, true));

		initialPos = finalPos;

		finalPos = path[0].transform.position;

		// Moving Down the stop is half a tile above the first piece, moving Up half a tile below,
		// so the tunnel enters from the side it travels away from.
		if (initialDirection == DirectionToMoveTile.Down)
		{
			finalPos.y += Match3BoardRenderer.halfVertTileDistance;
		}
		else if (initialDirection == DirectionToMoveTile.Up)
		{
			finalPos.y -= Match3BoardRenderer.halfVertTileDistance;
		}

		yield return StartCoroutine(LaunchDigToAnimation(initialPos, finalPos));

		LaunchEntryExitEffect();
	}

	/// <summary>
	/// Mirrors the entry travel: first vertical along the current x to the exit point's height,
	/// then horizontal onto the exit point.
	/// </summary>
	private IEnumerator NightWatcherTravelToExitIdleTransformAnimation(List<Match3BoardPiece> path)
	{
		Vector3 initialPos = travelTransform.position;

		Vector3 finalPos = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(exitIdleTransform.position);
		finalPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(finalPos);
		finalPos.x = travelTransform.position.x;
		finalPos.z = travelTransform.position.z;

		yield return StartCoroutine(LaunchDigToAnimation(initialPos, finalPos));

		initialPos = finalPos;

		finalPos = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(exitIdleTransform.position);
		finalPos = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(finalPos);
		finalPos.z = travelTransform.position.z;

		yield return StartCoroutine(LaunchDigToAnimation(initialPos, finalPos));

		LaunchEntryExitEffect();
	}

	/// <summary>
	/// Duration scales with distance in horizontal tile widths: 3 tile widths at
	/// travelTimeBetweenPieces 0.5 gives 1.5 s. The coroutine waits that same time rather than the
	/// tween's completion.
	/// </summary>
	private IEnumerator LaunchDigToAnimation(Vector3 initialPos, Vector3 finalPos, bool isEffectActivation = false)
	{
		float piecesUnitsDistance = Vector3.Distance(initialPos, finalPos) / Match3BoardRenderer.horizTileDistance;
		float time = piecesUnitsDistance * travelTimeBetweenPieces;

		travelTransform.position = initialPos;
		if(isEffectActivation)
		{
			ActivateGraphicEffect();
		}

		// The OnComplete callback turns the character object back on if it is inactive, once the
		// move ends.
		travelTransform.DOMove(finalPos, time).SetEase(Ease.Linear).OnComplete(() => { if (!nightWatcherObj.activeSelf) { nightWatcherObj.SetActive(true); } });

		yield return new WaitForSeconds(time);
	}
	#endregion

	#region Logic
	private IEnumerator LogicChain()
	{
		List<Match3BoardPiece> tunnelPath = new List<Match3BoardPiece>();
		bool isContained = false;
		
		// Swapping both direction and idle points after the first run makes the next tunnel start
		// where the last one ended.
		if (isFirstTime)
		{
			isFirstTime = false;
		}
		else
		{
			InvertInitialDir();
			InvertIdleTransforms();
		}

		tunnelPath = GetPath();

		// Both end positions go through the same camera conversion as the animations and take
		// travelTransform's depth so they lie in the tunnel's plane.
		currentEntryPiecePosition = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(entryIdleTransform.position);
		currentEntryPiecePosition = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(currentEntryPiecePosition);
		currentEntryPiecePosition = new Vector3(currentEntryPiecePosition.x, currentEntryPiecePosition.y, travelTransform.position.z);

		nextEntryPiecePosition = Singleton<SWGame>.Instance.worldMiddleGroundCamera.WorldToScreenPoint(exitIdleTransform.position);
		nextEntryPiecePosition = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(nextEntryPiecePosition);
		nextEntryPiecePosition = new Vector3(nextEntryPiecePosition.x, nextEntryPiecePosition.y, travelTransform.position.z);

		// Must run after GetPath and before the loop, which matches each step against these
		// clusters.
		CalculateDropClusters(tunnelPath);

		if (animationBehaviour == null)
		{
			actionController.Disable();
			uiCounterPanel.BlockUIPanel();
		}

		yield return StartCoroutine(NightWatcherTravelToEntryPieceAnimation(tunnelPath));
		LaunchEntryEffect();
		
		for (int i = 0; i < tunnelPath.Count; i++)
		{
			isContained = false;

			if (tunnelPath[i].Tile == null ||
				(tunnelPath[i].Tile != null && (tunnelPath[i].Tile.tileType != TileType.Collectable ||
				tunnelPath[i].Tile.tileType != TileType.Blocked ||
				tunnelPath[i].Tile.tileType != TileType.Empty)))
			{
				tunnelPath[i].AllowTileFalling = false;
			}

			yield return StartCoroutine(TunnelToNextPiece(tunnelPath, i));

			// Path from GetPath is a single column, so with Up or Down movement the whole path
			// forms one cluster; it is released only after the last piece is reached, and
			// UnblockPieceDelayed is skipped for every piece in it.
			foreach (List<Match3BoardPiece> cluster in dropClusters)
			{
				if (cluster.Count > 0 && cluster[cluster.Count - 1] == tunnelPath[i])
				{
					// The release removes the cluster only after its delay, so dropClusters is not
					// changed while this foreach runs.
					StartCoroutine(UnblockDropCluster(cluster));
				}

				if (cluster.Contains(tunnelPath[i]))
				{
					isContained = true;
				}
			}

			if (!isContained)
			{
				StartCoroutine(UnblockPieceDelayed(tunnelPath[i]));
			}

			// Tiles that are switching are left alone; other destructible tiles are destroyed
			// after the tunnel has passed them.
			if(tunnelPath[i].Tile != null && tunnelPath[i].Tile.isDestructible)
			{
				if (tunnelPath[i].Tile.isTileSwitching)
				{
					continue;
				}
				else
				{
					tunnelPath[i].Tile.Destroy();
				}
			}
		}

		yield return StartCoroutine(NightWatcherTravelToExitIdleTransformAnimation(tunnelPath));

		// After the run this holds the last path piece's position, replacing the exit-point value
		// set before the loop.
		nextEntryPiecePosition = tunnelPath[tunnelPath.Count - 1].transform.position;

		toPopWormTransform = exitIdleTransform;

		DeactivateGraphicEffect();
		LaunchExitEffect();

		ChangeStateToIdle();
	}

	/// <summary>
	/// Scans every column top row index first, counting target tiles, each tile at most once thanks
	/// to the break. Missing pieces are skipped, so a column path can be shorter than numRows.
	/// Picks randomly among the columns tied for the highest count.
	/// </summary>
	private List<Match3BoardPiece> GetPath()
	{
		BoardData boardData = Singleton<Match3Manager>.Instance.boardData;

		List<Match3BoardPiece> auxPieces = new List<Match3BoardPiece>();
		List<Match3BoardPiece> bestPath = new List<Match3BoardPiece>();
		List<List<Match3BoardPiece>> bestPaths = new List<List<Match3BoardPiece>>();

		int maxTilesOfTarget = 0;

		for (int i = 0; i < boardData.numColumns; i++)
		{
			int tilesOfTarget = 0;
			// auxPieces is reused for every column, so it is copied into bestPath or bestPaths
			// instead of being stored.
			auxPieces.Clear();
			for (int j = 0; j < boardData.numRows; j++)
			{
				if (boardData[j, i] != null)
				{
					auxPieces.Add(boardData[j, i] as Match3BoardPiece);

					if (boardData[j, i].Tile != null)
					{
						foreach (SpecificSenderData sender in seekTargetsData)
						{
							if (sender.isByColor)
							{
								if (boardData[j,i].Tile.tileColor == sender.specificColor)
								{
									if(sender.ifByColorOnlyNormals)
									{
										if (boardData[j, i].Tile.tileType == TileType.Normal)
										{
											tilesOfTarget++;
											break;
										}
									}
									else
									{
										tilesOfTarget++;
										break;
									}                   
								}
							}
							else
							{
								if (boardData[j,i].Tile.tileType == sender.tileType)
								{
									tilesOfTarget++;
									break;
								}
							}
						}
					}
				}
			}
			if (tilesOfTarget > maxTilesOfTarget)
			{
				bestPath.Clear();
				bestPath.AddRange(auxPieces);
				bestPaths.Clear();
				maxTilesOfTarget = tilesOfTarget;
			}
			else if (tilesOfTarget == maxTilesOfTarget)
			{
				// Only reached with count 0 before any column scored, since maxTilesOfTarget
				// starts at 0; the first zero-count column then serves as the default path.
				if (bestPath.Count == 0)
				{
					bestPath.Clear();
					bestPath.AddRange(auxPieces);
					maxTilesOfTarget = tilesOfTarget;
				}
				else
				{
					List<Match3BoardPiece> auxBestPathsVertical = new List<Match3BoardPiece>();
					auxBestPathsVertical.AddRange(auxPieces);
					bestPaths.Add(auxBestPathsVertical);
				}
			}
		}

		// The current best is added to its ties so Random.Range, whose int upper bound is
		// exclusive, can return any of them.
		bestPaths.Add(bestPath);
		bestPath = bestPaths[UnityEngine.Random.Range(0, bestPaths.Count)];

		// Pieces are gathered in rising row order; Up movement walks them reversed.
		if (initialDirection == DirectionToMoveTile.Up)
		{
			bestPath.Reverse();
		}

		return bestPath;
	}

	/// <summary>
	/// First and last steps take one and a half steps of time, e.g. 0.75 s at 0.5; middle steps
	/// take one. The last step overshoots the piece by half a tile in the travel direction so the
	/// worm leaves the board.
	/// </summary>
	private IEnumerator TunnelToNextPiece(List<Match3BoardPiece> pieces, int index)
	{
		Vector3 nextPiecePos = Vector3.zero;
		nextPiecePos = Vector3.zero;
		Match3BoardPiece nextPiece = pieces[index];

		float time;
		if (index == 0)
		{
			nextPiecePos = nextPiece.transform.position;

			time = travelTimeBetweenPieces + travelTimeBetweenPieces / 2;
		}
		else if (index == pieces.Count-1)
		{
			switch (initialDirection)
			{
				case DirectionToMoveTile.Up:
					nextPiecePos = new Vector3(nextPiece.transform.position.x, nextPiece.transform.position.y + Match3BoardRenderer.halfVertTileDistance, nextPiece.transform.position.z);
					break;
				case DirectionToMoveTile.Right:
					nextPiecePos = new Vector3(nextPiece.transform.position.x + Match3BoardRenderer.halfHorizTileDistance, nextPiece.transform.position.y, nextPiece.transform.position.z);
					break;
				case DirectionToMoveTile.Down:
					nextPiecePos = new Vector3(nextPiece.transform.position.x, nextPiece.transform.position.y - Match3BoardRenderer.halfVertTileDistance, nextPiece.transform.position.z);
					break;
				case DirectionToMoveTile.Left:
					nextPiecePos = new Vector3(nextPiece.transform.position.x - Match3BoardRenderer.halfHorizTileDistance, nextPiece.transform.position.y, nextPiece.transform.position.z);
					break;
			}
			time = travelTimeBetweenPieces + travelTimeBetweenPieces / 2;
		}
		else
		{
			nextPiecePos = nextPiece.transform.position;

			time = travelTimeBetweenPieces;
		}

		travelTransform.DOMove(nextPiecePos, time).SetEase(Ease.Linear);

		// Only a destructible, idle, non-blocker tile is bumped: gravity is switched off for it
		// and it scales up by bumpScaleFactor over the step.
		if (nextPiece.Tile != null &&  !nextPiece.Tile.isDestroying && !nextPiece.Tile.IsMoving && nextPiece.Tile.isDestructible && !((nextPiece.Tile is BlockerTile)))
		{
			nextPiece.Tile.gravity.AffectsGravity = false;
			nextPiece.Tile.transform.DOScale(nextPiece.Tile.transform.localScale * bumpScaleFactor, time).SetEase(Ease.InQuint);
		}

		yield return new WaitForSeconds(time);
	}

	private IEnumerator UnblockPieceDelayed(Match3BoardPiece piece)
	{
		yield return new WaitForSeconds(blockedPathPieceTime);
		piece.AllowTileFalling = true;
	}


	private IEnumerator UnblockDropCluster(List<Match3BoardPiece> cluster)
	{
		yield return new WaitForSeconds(blockedPathPieceTime);
		foreach (Match3BoardPiece piece in cluster)
		{
			piece.AllowTileFalling = true;
		}

		dropClusters.Remove(cluster);
	}

	/// <summary>
	/// In column mode pieces gather while the column stays the same; a column change closes the
	/// cluster and switches to row mode, and a row change in row mode returns to column mode,
	/// starting the new cluster with the previous piece. The open cluster is saved only at the last
	/// piece. Example: a 5-piece Down path in one column yields one 5-piece cluster.
	/// </summary>
	private void CalculateDropClusters(List<Match3BoardPiece> path)
	{
		List<Match3BoardPiece> currentCluster = new List<Match3BoardPiece>();
		bool isCurrentOrientationAlignedToColumns;

		if(initialDirection == DirectionToMoveTile.Down || initialDirection == DirectionToMoveTile.Up)
		{
			isCurrentOrientationAlignedToColumns = true;
		}
		else
		{
			isCurrentOrientationAlignedToColumns = false;
		}

		for (int i = 0; i < path.Count; i++)
		{
			if(i > 0 && isCurrentOrientationAlignedToColumns)
			{
				if (path[i].BoardPosition.col != path[i - 1].BoardPosition.col)
				{
					dropClusters.Add(new List<Match3BoardPiece>(currentCluster));
					currentCluster.Clear();
					isCurrentOrientationAlignedToColumns = false;
				}
			}

			if(i > 0 && !isCurrentOrientationAlignedToColumns)
			{
				if(path[i].BoardPosition.row != path[i - 1].BoardPosition.row)
				{
					isCurrentOrientationAlignedToColumns = true;

					currentCluster.Add(path[i - 1]);
				}
			}

			if(isCurrentOrientationAlignedToColumns)
			{
				currentCluster.Add(path[i]);

				if (i == path.Count - 1)
				{
					dropClusters.Add(new List<Match3BoardPiece>(currentCluster));
					currentCluster.Clear();
				}
			}
		}
	}

	/// <summary>
	/// Any value other than the four directions becomes None.
	/// </summary>
	private void InvertInitialDir()
	{
		switch (initialDirection)
		{
			case DirectionToMoveTile.Up:
				initialDirection = DirectionToMoveTile.Down;
				break;
			case DirectionToMoveTile.Right:
				initialDirection = DirectionToMoveTile.Left;
				break;
			case DirectionToMoveTile.Down:
				initialDirection = DirectionToMoveTile.Up;
				break;
			case DirectionToMoveTile.Left:
				initialDirection = DirectionToMoveTile.Right;
				break;
			default:
				initialDirection = DirectionToMoveTile.None;
				break;
		}
	}

	private void InvertIdleTransforms()
	{
		Transform aux = entryIdleTransform;
		entryIdleTransform = exitIdleTransform;
		exitIdleTransform = aux;
	}

	/// <summary>
	/// Entry lookups map Up, Right, Down, Left to neighbour slots 0, 2, 4, 6; exit lookups give the
	/// opposite slot. Any other direction returns -1.
	/// </summary>
	private int GetNeighbourIndex(DirectionToMoveTile dir, bool isForEntryPieces)
	{
		int index = -1;

		if (isForEntryPieces)
		{
			switch (dir)
			{
				case DirectionToMoveTile.Up:
					index = 0;
				break;

				case DirectionToMoveTile.Right:
					index = 2;
				break;

				case DirectionToMoveTile.Down:
					index = 4;
				break;

				case DirectionToMoveTile.Left:
					index = 6;
				break;
			}
		}
		else
		{
			switch (dir)
			{
				case DirectionToMoveTile.Up:
					index = 4;
				break;

				case DirectionToMoveTile.Right:
					index = 6;
				break;

				case DirectionToMoveTile.Down:
					index = 0;
				break;

				case DirectionToMoveTile.Left:
					index = 2;
				break;
			}
		}

		return index;
	}

	/// <summary>
	/// A vertical tunnel whose nodes share a row steps sideways: slot 2 toward a higher column, 6
	/// toward a lower one. A horizontal tunnel whose nodes share a column uses 4 toward a higher
	/// row, 0 toward a lower one. Identical positions or other cases return -1.
	/// </summary>
	private int GetNeighbourIndexBetweenNodes(Match3BoardPiece entryNodePiece, Match3BoardPiece exitNodePiece)
	{
		int index = -1;

		if (entryNodePiece.BoardPosition.row == exitNodePiece.BoardPosition.row && (initialDirection == DirectionToMoveTile.Up || initialDirection == DirectionToMoveTile.Down))
		{
			if (entryNodePiece.BoardPosition.col < exitNodePiece.BoardPosition.col)
			{
				index = 2;
			}
			else if (entryNodePiece.BoardPosition.col > exitNodePiece.BoardPosition.col)
			{
				index = 6;
			}
			else
			{
				index = -1; //fail
			}
		}
		else if (entryNodePiece.BoardPosition.col == exitNodePiece.BoardPosition.col && (initialDirection == DirectionToMoveTile.Right || initialDirection == DirectionToMoveTile.Left))
		{
			if (entryNodePiece.BoardPosition.row < exitNodePiece.BoardPosition.row)
			{
				index = 4;
			}
			else if (entryNodePiece.BoardPosition.row > exitNodePiece.BoardPosition.row)
			{
				index = 0;
			}
			else
			{
				index = -1; //fail
			}
		}

		return index;
	}

	/// <summary>
	/// Walks neighbours from entryPiece in the entry slot of dir while pieces are filled and allow
	/// falling, or are empty when canSearchThroughEmptyPieces is set. It turns sideways at
	/// entryNodePiece, turns back to dir at exitNodePiece, and stops after adding exitPiece.
	/// </summary>
	private List<Match3BoardPiece> CalculateAndReturnPath(Match3BoardPiece entryPiece, Match3BoardPiece entryNodePiece, Match3BoardPiece exitNodePiece, Match3BoardPiece exitPiece, DirectionToMoveTile dir)
	{
		List<Match3BoardPiece> path = new List<Match3BoardPiece>();
		Match3BoardPiece currentPiece;

		int entryPieceIndex = GetNeighbourIndex(dir, true);

		currentPiece = entryPiece;
		while (currentPiece != null && ((!currentPiece.IsEmpty && currentPiece.AllowTileFalling) || (canSearchThroughEmptyPieces && currentPiece.IsEmpty)))
		{
			path.Add(currentPiece);
			currentPiece = currentPiece.neighbors[entryPieceIndex];
			if (currentPiece == entryNodePiece)
			{
				entryPieceIndex = GetNeighbourIndexBetweenNodes(entryNodePiece, exitNodePiece);
			}
			else if (currentPiece == exitNodePiece)
			{
				entryPieceIndex = GetNeighbourIndex(dir, true);
			}
			else if (currentPiece == exitPiece)
			{
				path.Add(currentPiece);
				break;
			}
		}

		return path;
	}

	/// <summary>
	/// Vertical directions turn Right for a negative horizontal offset and Left for a positive one;
	/// horizontal directions turn Down for a negative vertical offset and Up for a positive one. A
	/// zero offset keeps the direction.
	/// </summary>
	private DirectionToMoveTile SwitchDir(DirectionToMoveTile currentDir, int horizontalOffset, int verticalOffset)
	{
		DirectionToMoveTile newDir = currentDir;

		switch (currentDir)
		{
			case DirectionToMoveTile.Up:
				if (horizontalOffset < 0)
				{
					newDir = DirectionToMoveTile.Right;
				}
				else if (horizontalOffset > 0)
				{
					newDir = DirectionToMoveTile.Left;
				}
			break;

			case DirectionToMoveTile.Right:
				if (verticalOffset < 0)
				{
					newDir = DirectionToMoveTile.Down;
				}
				else if (verticalOffset > 0)
				{
					newDir = DirectionToMoveTile.Up;
				}
			break;

			case DirectionToMoveTile.Down:
				if (horizontalOffset < 0)
				{
					newDir = DirectionToMoveTile.Right;
				}
				else if (horizontalOffset > 0)
				{
					newDir = DirectionToMoveTile.Left;
				}
			break;

			case DirectionToMoveTile.Left:
				if (verticalOffset < 0)
				{
					newDir = DirectionToMoveTile.Down;
				}
				else if (verticalOffset > 0)
				{
					newDir = DirectionToMoveTile.Up;
				}
			break;
		}

		return newDir;
	}
	#endregion

	#region Effects
	/// <summary>
	/// Only one travel effect exists at a time: a previous one is destroyed before the new one is
	/// parented to travelTransform.
	/// </summary>
	private void ActivateGraphicEffect()
	{
		if (graphicEffect != null)
		{
			Destroy(graphicEffect);
		}
		graphicEffect = Instantiate(travelParticlesPrefab);
		Transform mTransform = graphicEffect.transform;
		mTransform.SetParent(travelTransform);
		mTransform.localPosition = Vector3.zero;

		particles.Clear();
		particles.AddRange(graphicEffect.GetComponentsInChildren<ParticleSystem>());
	}

	/// <summary>
	/// Emission drops to zero so live particles can finish, and the object is destroyed after the
	/// longest start lifetime; with no particle systems it is destroyed at once.
	/// </summary>
	private void DeactivateGraphicEffect()
	{
		float maxTimeOfParticleSystem = 0f;
		foreach (ParticleSystem ps in particles)
		{
			ParticleSystem.EmissionModule emission = ps.emission;

			emission.rate = new ParticleSystem.MinMaxCurve()
			{
				constantMin = 0,
				constantMax = 0
			};

			if (ps.startLifetime > maxTimeOfParticleSystem)
				maxTimeOfParticleSystem = ps.startLifetime;
		}

		Destroy(graphicEffect, maxTimeOfParticleSystem);
	}

	/// <summary>
	/// Rotations turn the prefab to face the travel direction; Down uses the prefab's own
	/// orientation. The effect goes under the FX pool, so it stays where it spawned.
	/// </summary>
	private void LaunchEntryEffect()
	{
		float maxTimeOfParticleSystem = 0;

		GameObject entryGraphic = Instantiate(entryParticlesPrefab, travelTransform.position, Quaternion.identity);

		entryGraphic.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		switch (initialDirection)
		{
			case DirectionToMoveTile.Up:
				entryGraphic.transform.eulerAngles = new Vector3(0, 0, 180);
				break;
			case DirectionToMoveTile.Right:
				entryGraphic.transform.eulerAngles = new Vector3(0, 0, 90);
				break;
			case DirectionToMoveTile.Down:
				break;
			case DirectionToMoveTile.Left:
				entryGraphic.transform.eulerAngles = new Vector3(0, 0, 270);
				break;
		}

		Destroy(entryGraphic, 5);

		foreach (ParticleSystem ps in entryParticlesPrefab.GetComponentsInChildren<ParticleSystem>())
		{
			if (ps.startLifetime > maxTimeOfParticleSystem)
				maxTimeOfParticleSystem = ps.startLifetime;
		}

		maxTimeOfParticleSystem = maxTimeOfParticleSystem / 10;
	}

	/// <summary>
	/// Parented to travelTransform, so the exit effect follows the worm; Up keeps the prefab's
	/// orientation.
	/// </summary>
	private void LaunchExitEffect()
	{
		GameObject exitGraphic = Instantiate(exitParticlesPrefab);

		switch (initialDirection)
		{
			case DirectionToMoveTile.Up:
				break;
			case DirectionToMoveTile.Right:
				exitGraphic.transform.eulerAngles = new Vector3(0, 0, 270);
				break;
			case DirectionToMoveTile.Down:
				exitGraphic.transform.eulerAngles = new Vector3(0, 0, 180);
				break;
			case DirectionToMoveTile.Left:
				exitGraphic.transform.eulerAngles = new Vector3(0, 0, 90);
				break;
		}


		exitGraphic.transform.SetParent(travelTransform);
		exitGraphic.transform.position = travelTransform.position;
	
		Destroy(exitGraphic, 5);
	}

	/// <summary>
	/// Reuses the exit prefab turned a fixed 180 degrees, for the moment the worm surfaces at an
	/// idle point.
	/// </summary>
	private void LaunchEntryExitEffect()
	{
		GameObject exitGraphic = Instantiate(exitParticlesPrefab);

		exitGraphic.transform.eulerAngles = new Vector3(0, 0, 180);

		exitGraphic.transform.SetParent(travelTransform);
		exitGraphic.transform.position = travelTransform.position;

		Destroy(exitGraphic, 5);
	}

	#endregion

	#region State Machine

	protected override void InitActionState()
	{
	}

	/// <summary>
	/// ShuffleBlock is a counter: this increment blocks board shuffles during the run and
	/// ExitActionState undoes it.
	/// </summary>
	protected override void EnterActionState(Hashtable _parameters)
	{
		Singleton<Match3Manager>.Instance.hintsController.StopHintTiles(this);

		Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock += 1;

		StartCoroutine(LogicChain());
	}

	protected override void UpdateActionState()
	{
	}

	/// <summary>
	/// Signals the character as done only after the shuffle block is released.
	/// </summary>
	protected override void ExitActionState(FSMState _nextState)
	{
		Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock -= 1;
		myCharacterBehaviour.RaiseOnCharacterDone();
	}

	#endregion
}
