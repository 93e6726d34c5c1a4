/*
 * Sends a flying graphic from the character towards a few chosen tiles and, as each one arrives,
 * adds or raises a value tag on that tile. OnEnter picks targets among normal tiles that still
 * count towards unfinished collect goals. A coroutine then launches one graphic per target with a
 * short stagger between launches. Each launch raises activeTweens and each arrival lowers it, and
 * the action finishes only when the count is back to zero.
 */
using UnityEngine;
using ObnoNex;
using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Utils;
using ElmeNex.Core.Utils;
using DG.Tweening;

public class IncrementValueTileAction : AbstractAction
{
	[Serializable()]
	public class IncrementValueTileActionData : AbstractAction.AbstractActionData
	{
		public int numAffectedTiles;
		public int ammountToIncrement;

		public IncrementValueTileActionData()
		{
		}
		public IncrementValueTileActionData(IncrementValueTileActionData other) 
			: base(other)
		{
			numAffectedTiles = other.numAffectedTiles;
			ammountToIncrement = other.ammountToIncrement;
		}
		public override void InitFlags()
		{
			base.InitFlags();
			showInLevelEditor = true;
		}

		public override Dictionary<string, object> Serialize()
		{
			var actionSerializer = base.Serialize();
			actionSerializer.Add("numAffectedTiles", numAffectedTiles);
			actionSerializer.Add("ammountToIncrement", ammountToIncrement);

			return actionSerializer;
		}

		public override void Deserialize(object actionSerializer)
		{
			base.Deserialize(actionSerializer);

			var jsonData = (Dictionary<string, object>)actionSerializer;
			numAffectedTiles = RenneZoUtils.TryGetValue<int>(jsonData, "numAffectedTiles", 0);
			ammountToIncrement = RenneZoUtils.TryGetValue<int>(jsonData, "ammountToIncrement", 0);
		}
	}

	public IncrementValueTileActionData editorData;

	protected IncrementValueTileActionData Data { get { return (IncrementValueTileActionData)data; } }

	/// <summary>
	/// Number of graphics still in flight; the launch coroutine waits on it before finishing.
	/// </summary>
	private int activeTweens = 0;

	/// <summary>
	/// Travel speed in world units per second, since the tween is speed-based.
	/// </summary>
	private float graphicTravelSpeed = 14f;
	private Ease trailsAnimCurve = Ease.Linear;
	private bool isSteppedTrailLaunch = true;
	private float steppedLaunchDelay = 0.25f;

	public override void InitComponent()
	{
		base.InitComponent();
	}

	public override void InitData()
	{
		data = new IncrementValueTileActionData(editorData);
    }

	public override void OnEnter()
	{
		base.OnEnter();
		var targetTiles = GetTilesToIncrementValue();
		StartCoroutine(SpawnAndSendGraphicsToTargets(targetTiles));
	}

	public override Dictionary<string, object> Serialize()
	{
		return new Dictionary<string, object> { { GetType().Name, Data.Serialize() } };
	}

	public override void Deserialize(object actionSerializer)
	{
		editorData = new IncrementValueTileActionData();
		editorData.Deserialize(actionSerializer);
	}

	private IEnumerator SpawnAndSendGraphicsToTargets(List<AbstractTile> targetTiles)
	{
        for (int i = 0; i < targetTiles.Count; i++)
        {
			// Null targets are skipped before the counter rises, so they are never waited on.
			if (targetTiles[i] == null) continue;
			activeTweens++;
			StartCoroutine(SpawnAndSendGraphicToTile(targetTiles[i]));
			AudioEventsBroadcaster.SendAudioEvent("JakkuLayout_GonkDroid_Shoot", MasterSoundManager.EventOption.PLAY, null);
			// There is no delay after the last launch; e.g. three targets are launched at 0, 0.25
			// and 0.5 seconds.
			if (isSteppedTrailLaunch && i < targetTiles.Count - 1)
			{
				yield return new WaitForSeconds(steppedLaunchDelay);
			}			
		}


		// An empty target list skips the loop and finishes on the first pass here.
		while (activeTweens > 0)
		{
			yield return null;
		}

		RaiseOnFinishAction();
	}

	private List<AbstractTile> GetTilesToIncrementValue()
	{
		var board = Singleton<Match3Manager>.Instance.boardData;
		var targetTiles = new List<AbstractTile>();
		var selectedTiles = new List<AbstractTile>();
		int randomSelected;
		List<CollectTilesActionController> findList = new List<CollectTilesActionController>();
		List<DestroyTilesPair> findConditions = new List<DestroyTilesPair>();

		// Goals come from every CollectTilesActionController and, when the first win condition is
		// WinCollectTiles, from its destroyTiles too.
		findList.AddRange(CollectTilesActionController.allCollectTilesActionController);
		foreach (var item in findList)
		{
			findConditions.Add(item.tilePair);
		}

		if (Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] is WinCollectTiles)
		{
			findConditions.AddRange((Singleton<Match3Manager>.Instance.WinConditions.GetWinConditions()[0] as WinCollectTiles).destroyTiles);
		}

		//Check every tile on board
		for (int row = 0; row < board.numRows; row++)
		{
			for (int col = 0; col < board.numColumns; col++)
			{
				// Only destructible normal tiles that are not marked cantBeTarget, for example by
				// FindTileAction, qualify.
				if (board[row, col] != null && board[row, col].Tile != null && board[row, col].Tile.tileType == TypeOfTile.normalTile && board[row, col].Tile.cantBeTarget == false && board[row, col].Tile.isDestructible)
				{
					foreach (var condition in findConditions)
					{
						// Goals that are already met are ignored.
						if (condition.current >= condition.number)
						{
							continue;
						}

						// A tile is added once per matching goal, so one that matches two goals
						// appears twice, which weighs the random pick and lets it be picked again
						// after one copy is removed. Type-based goals match only when their type
						// is normalTile, since only normal tiles reach here.
						if (condition.isByColor && board[row, col].Tile.tileColor == condition.tileColor)
						{
							targetTiles.Add(board[row, col].Tile);
						}
						else if (!condition.isByColor && board[row, col].Tile.tileType == condition.tileType)
						{
							targetTiles.Add(board[row, col].Tile);
						}
					}
				}
			}
		}

		//Select amount of tiles to increment
		if (targetTiles.Count > 0)
		{
			// Picks without replacement and stops early when the pool runs out; e.g.
			// numAffectedTiles 3 with 2 candidates gives 2 tiles, and 0 gives none.
			for (int i = 0; i < Data.numAffectedTiles; i++)
			{
				randomSelected = UnityEngine.Random.Range(0, targetTiles.Count);
				selectedTiles.Add(targetTiles[randomSelected]);
				targetTiles.RemoveAt(randomSelected);
				if (targetTiles.Count == 0)
					break;
			}
		}

		return selectedTiles;
	}

	private IEnumerator SpawnAndSendGraphicToTile(AbstractTile tile)
	{
		GameObject newFX = null;
		Tweener animationTween = null;

		newFX = Instantiate(Resources.Load<GameObject>("ValueIncrementerGraphic"));
		newFX.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		// The character's spawn point is projected through layoutCamera to screen space and back
		// into world space with gameCamera; the next line flattens z to 0.
		newFX.transform.position = Singleton<Match3Manager>.Instance.gameCamera.ScreenToWorldPoint(Singleton<Match3Manager>.Instance.layoutCamera.WorldToScreenPoint(Character.Animator.spawnTransform.position));
		newFX.transform.position = new Vector3(newFX.transform.position.x, newFX.transform.position.y, 0);
		animationTween = newFX.transform.DOMove(tile.transform.position, graphicTravelSpeed, false).SetEase(trailsAnimCurve).SetSpeedBased();			
		// Waiting one frame lets the speed-based tween start, so Duration() then reflects the
		// distance travelled at graphicTravelSpeed.
		yield return null;
		
		yield return new WaitForSeconds(animationTween.Duration());

		ParticleSystem[] parts  = newFX.GetComponentsInChildren<ParticleSystem>();
		foreach (var particle in parts)
		{
			ParticleSystem.EmissionModule em = particle.emission;
			// Emission is set to zero so existing particles fade out instead of vanishing; the
			// object itself is destroyed five seconds later.
			em.rate = new ParticleSystem.MinMaxCurve { constantMin = 0f, constantMax = 0f};
		}

		Destroy(newFX, 5f);
		IncrementValueOfTile(tile);
		// Decremented only after the tag update, so finishing always follows every increment.
		activeTweens--;
	}

	private void IncrementValueOfTile(AbstractTile tileToIncrementValue)
	{
		if (tileToIncrementValue != null)
		{
			AddGraphicTagToTile(tileToIncrementValue);
		}
	}

	private void AddGraphicTagToTile(AbstractTile tile)
	{
		// An existing tag on the tile is raised instead of a second one being added.
		var increment = tile.tileModelTransform.GetComponentInChildren<TileIncremented>();
		if (increment != null)
		{
			//increase amount of incremented tile
			increment.IncrementAmmount(Data.ammountToIncrement);
		}
		else
		{
			//new TileIncremented on this tile
			var tileIncreased = Instantiate(Resources.Load<GameObject>("TileIncrementTagGraphic"));
			tileIncreased.transform.SetParent(tile.tileModelTransform);
			tileIncreased.transform.localPosition = Vector3.zero;
			increment = tileIncreased.GetComponent<TileIncremented>();
			increment.InitComponent(Data.ammountToIncrement, tile);
		}
	}
}
