using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Two growing trigger boxes clear a row and a column at once; tiles they touch are collected and
/// destroyed together when the timer ends.
/// </summary>
public class CrossDirectionalDestroyEffect : DestroyEffect
{
	#region Inspector Variables

	public Transform triggerTransformH;

	public Transform triggerTransformV;

	public float durationOffset;

	public float scaleSpeed = 15.5f;

	public float SWDuration;

	#endregion

	#region Public Properties

	public BoxCollider effectColliderH { get; set; }

	public BoxCollider effectColliderV { get; set; }

	public TilesTriggerListener triggerListenerH { get; set; }

	public TilesTriggerListener triggerListenerV { get; set; }

	#endregion

	#region Private Variables

	private List<AbstractTile> tilesToDestroy;

	private bool stopColliderScale;

	private ParticleSystem[] particleSystems;

	#endregion

	#region Unity Callbacks

	protected override void Awake()
	{
		base.Awake();

		//Init collider related variables.
		effectColliderH = triggerTransformH.GetComponent<Collider>() as BoxCollider;
		triggerListenerH = triggerTransformH.GetComponent<TilesTriggerListener>();

		effectColliderV = triggerTransformV.GetComponent<Collider>() as BoxCollider;
		triggerListenerV = triggerTransformV.GetComponent<TilesTriggerListener>();

		tilesToDestroy = new List<AbstractTile>();

		stopColliderScale = false;

		particleSystems = GetComponentsInChildren<ParticleSystem>();

		// Both triggers share one handler, and tilesToDestroy.Contains stops a tile at the
		// crossing being added twice.
		triggerListenerH.OnTileEntered = OnTileEnteredDirectionalTrigger;
		triggerListenerV.OnTileEntered = OnTileEnteredDirectionalTrigger;

		OnEffectFinished = OnDirectionalDestroyEffectFinished;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		triggerListenerH.OnTileEntered = null;
		triggerListenerV.OnTileEntered = null;

		OnEffectFinished = null;

		StopAllCoroutines();
	}

	#endregion

	#region DestroyEffect Override

	public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		ownerTile = owner;
		destroyColor = ownerTile.tileColor;

		transform.position = ownerTile.transform.position;
		transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

		Launch();
	}

	#endregion

	#region Callbacks

	private void OnTileEnteredDirectionalTrigger(AbstractTile tile)
	{
		//This checks if the tile can be destroyed with this hit, but it does not destroy it so things can happen before.
		bool result = tile.BreakGem(false);

		// Only tiles on the active board and inside the camera are collected.
		if (result && !tilesToDestroy.Contains(tile) && !tile.outOfCamera &&
			tile.board == Singleton<Match3Manager>.Instance.boardData)
		{
			tilesToDestroy.Add(tile);

			// A trigger caught in the sweep takes this effect's colour before it is destroyed.
			if (tile.isTrigger)
			{
                (tile as TriggerTile).destroyColor = destroyColor;
            }

			//crossed vertical row, cross all the row horizontal, if the tile is a directional skip effect
			PrepareOtherDirectionals(tile, true, ownerTile.BoardPiece.BoardPosition.col);
			//crossed horizontal row, cross all the vertical column, if the tile is a directional skip effect
			PrepareOtherDirectionals(tile, false, ownerTile.BoardPiece.BoardPosition.row);
		}
	}

	private void OnDirectionalDestroyEffectFinished(DestroyEffect sender)
	{
		RequestSFX(1);

		// Tiles are destroyed before this object, as the list belongs to it.
		DestroyAffectedTiles();
		Destroy(gameObject);
	}

	#endregion

	#region LogicChain

	private void Launch()
	{
		// Boxes start at 0.75 of a tile wide and zero length; ScaleCollider grows only Z.
		triggerTransformH.localScale = new Vector3(.75f * Match3BoardRenderer.horizTileDistance, 1f, 0f);
		triggerTransformV.localScale = new Vector3(.75f * Match3BoardRenderer.horizTileDistance, 1f, 0f);

		RequestSFX(0);

		// Activated before the coroutines start, as none can start on an inactive object; the
		// triggers see tiles only after the scale is set up.
		gameObject.SetActive(true);

		//Animate our effect, from 0 scale to x amount of tiles of scale.
		StartCoroutine(ScaleCollider());

		//Stop the animation at the required time to avoid affectig more tiles.
		StartCoroutine(StopEffect(SWDuration));
	}

	private void PrepareOtherDirectionals(AbstractTile tile, bool isVertical, int rowOrCol)
	{
		if (isVertical)
		{
			if (tile.tileType == (int)SpecialTileType.Vertical)
				if (tile.BoardPiece.BoardPosition.col == rowOrCol)
					(tile as DirectionalDestroyTile).dontLaunchEffect = true;
		}
		else
		{
			if (tile.tileType == (int)SpecialTileType.Horizontal)
				if (tile.BoardPiece.BoardPosition.row == rowOrCol)
					(tile as DirectionalDestroyTile).dontLaunchEffect = true;
		}
	}

	private IEnumerator StopEffect(float stopTime)
	{
		yield return new WaitForSeconds(stopTime);

		foreach (ParticleSystem particleSystem in particleSystems)
			particleSystem.Stop();

		stopColliderScale = true;

		if (OnEffectFinished != null)
			OnEffectFinished(this);
	}

	private IEnumerator ScaleCollider()
	{
		while (!stopColliderScale)
		{
			// Growth follows the frame time: at 15.5 per second the box is 7.75 units long after
			// 0.5 s.
			triggerTransformH.localScale += Vector3.forward * scaleSpeed * Time.deltaTime;
			triggerTransformV.localScale += Vector3.forward * scaleSpeed * Time.deltaTime;

			yield return null;
		}
	}

	private void DestroyAffectedTiles()
	{
		for (int i = 0; i < tilesToDestroy.Count; i++)
		{
			if (tilesToDestroy[i] != null)
			{
				var tile = tilesToDestroy[i];

				// A line-clearer marked to skip its sweep is only finished, so it gives no second
				// sweep.
				if (TileTypeAsset.isDirectional(tile) && (tile as DirectionalDestroyTile).dontLaunchEffect)
				{
					(tile as TriggerTile).FinishDestruction();
				}
				else
				{
					tile.Destroy(true, true, true, true);
				}
			}
			else
			{
				Debug.Log("The tile was destroyed before the directional could do it's job", Color.cyan, name);
			}
		}

		tilesToDestroy.Clear();
	}

	#endregion
}
