using UnityEngine;

using ObnoNex.Game;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using ElmeNex.Core.Utils;

/// <summary>
/// This class is intended to be used with <see cref="SpawnTileAtBaseBehaviourHelper"/> to control the ammount of drops spawned on board
/// It modifies the base behaviour ammount of targets needed to comply with win condition
/// </summary>
[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
public class DroppersSelectorLimiterBaseBehaviourHelper : AbstractBaseBehaviourHelper 
{
	SelectTargetsBaseBehaviourActor selectTargetsBaseBehaviourActor;
	SpawnTileAtBaseBehaviourHelper spawnTileAtBaseBehaviourHelper;

	#region MONOBEHAVIOUR METHODS
	protected override void Awake()
	{
		base.Awake();

		selectTargetsBaseBehaviourActor = GetComponent<SelectTargetsBaseBehaviourActor>();

		spawnTileAtBaseBehaviourHelper = GetComponent<SpawnTileAtBaseBehaviourHelper>();

		// Subscribes only when the spawned prefab is a DropTile, so other spawners are never
		// limited.
		if(spawnTileAtBaseBehaviourHelper != null)
			if(spawnTileAtBaseBehaviourHelper.GetTilePrefab() is DropTile)
				AbstractBaseBehaviour.OnActionStarted += HandleOnActionStarted;
	}

	void OnDestroy()
	{
		AbstractBaseBehaviour.OnActionStarted -= HandleOnActionStarted;
	}
	#endregion

	void HandleOnActionStarted(AbstractBaseBehaviour obj)
	{
		if (obj != baseBehaviour)
			return;

		// Only limits targets when the first win condition is a drop condition.
		SWDropWinCondition dropWinCondition = Match3Manager.Instance.WinConditions.GetWinConditions() [0] as SWDropWinCondition;
		if (dropWinCondition == null)
			return;
		DestroyTilesPair destroyTilesPair = dropWinCondition.destroyTiles [0];

		// Caps targets to drops still needed, e.g. goal 10, collected 6, alive 2 leaves 2. The
		// remainder can be zero or negative.
		if (selectTargetsBaseBehaviourActor.ammountOfTargets > (destroyTilesPair.number - destroyTilesPair.current - DropTile.aliveDropTiles)) 
		{
			selectTargetsBaseBehaviourActor.ammountOfTargets = destroyTilesPair.number - destroyTilesPair.current - DropTile.aliveDropTiles;
		}

		if (CheckBaseBehaviourNeedsDeactivation()) 
		{
			baseBehaviour.DisableBehaviour ();
		} 
		else 
		{
			return;
		}
	}

	bool CheckBaseBehaviourNeedsDeactivation()
	{
		if ((Match3Manager.Instance.WinConditions.GetWinConditions()[0] as SWDropWinCondition) != null) 
		{
			DestroyTilesPair destroyTilesPair = (Match3Manager.Instance.WinConditions.GetWinConditions() [0] as SWDropWinCondition).destroyTiles [0];
			// Disables the behaviour once this spawn plus alive drops reach what is left; in the
			// example 2 + 2 >= 4.
			if (selectTargetsBaseBehaviourActor.ammountOfTargets + DropTile.aliveDropTiles >= (destroyTilesPair.number - destroyTilesPair.current))
			{
				return true;
			}
		}

		return false;
	}
}
