/*
 * Runs a color bomb and crystal bomb combination as one coroutine chain. It optionally plays
 * absorb and explosion particles, then captures the owner's target normal tiles, finishes the
 * owner and destroys the swapped tile. A trail then flies to each target, every target is replaced
 * by a crystal bomb of the owner's destroy color, and those bombs are destroyed one at a time.
 * InitAndLaunchEffect must run first, since it sets ownerTile, destroyColor and absorbDuration,
 * which the chain reads. When the chain ends, the finished callback destroys this effect's
 * GameObject.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColorBombCrystalBombDestroyEffect : DestroyEffect
{
	public GameObject absorbingEnergyParticlesPrefab;

	public GameObject explosionParticlesPrefab;

	[Space(5f)]
	public GameObject trailPrefab;

	public float trailTravelTime;

	[Space(5f)]
	public float timeBetweenDestructions;

	private List<AbstractTile> tilesToConvert;

	/// <summary>
	/// Created in Awake; ConvertTilesToCrystalBombs fills it with the spawned bombs and
	/// DestroyConvertedTiles walks it in that order.
	/// </summary>
	private List<AbstractTile> tilesToDestroy;

	private float absorbDuration;

	protected override void Awake()
	{
		base.Awake();

		tilesToDestroy = new List<AbstractTile>();

		OnEffectFinished = OnColorBombCrystalBombDestroyEffectFinished;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		OnEffectFinished = null;

		StopAllCoroutines();
	}

	public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		ownerTile = owner;
		// The owner must be a TriggerTile: the as cast gives null otherwise, and reading
		// destroyColor then throws.
		destroyColor = (ownerTile as TriggerTile).destroyColor;

		transform.position = ownerTile.transform.position;
		transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

		if (absorbingEnergyParticlesPrefab != null)
		{
			absorbDuration = absorbingEnergyParticlesPrefab.GetComponent<ParticleSystem>().duration;
		}

		Launch();
	}

	private void OnColorBombCrystalBombDestroyEffectFinished(DestroyEffect sender)
	{
		Destroy(gameObject);
	}

	#region LogicChain

	private void Launch()
	{
		StartCoroutine(LogicChain());
	}

	IEnumerator LogicChain()
	{
		RequestSFX(0);

		if (absorbingEnergyParticlesPrefab != null && explosionParticlesPrefab != null)
		{
			yield return StartCoroutine(SpawnAndLaunchAnimation());
		}

		tilesToConvert = (ownerTile as ColorBombTile).GetTargetNormalTiles();

		(ownerTile as ColorBombTile).FinishDestruction();

		ownerTile.theOtherTileSwitched.Destroy(false, true, true, true);

		RequestSFX(1);

		yield return StartCoroutine(SpawnTrailsAndSetInMotion());

		ConvertTilesToCrystalBombs();

		yield return StartCoroutine(DestroyConvertedTiles());

		if (OnEffectFinished != null)
		{
			OnEffectFinished(this);
		}
	}

	private IEnumerator SpawnAndLaunchAnimation()
	{
		VibrateTile();
		GameObject absorbParticles = Instantiate(absorbingEnergyParticlesPrefab);
		absorbParticles.transform.position = ownerTile.transform.position;
		absorbParticles.transform.SetParent(ownerTile.tileModelTransform);
		
		Destroy(absorbParticles, absorbDuration);
		yield return new WaitForSeconds(absorbDuration);

		GameObject releaseParticles = Instantiate(explosionParticlesPrefab);
		releaseParticles.transform.position = ownerTile.transform.position;
		releaseParticles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		Destroy(releaseParticles, 5);
	}

	private IEnumerator SpawnTrailsAndSetInMotion()
	{
		//spawn trail and set it in motion towards every tile in list
		foreach (AbstractTile targetTile in tilesToConvert)
		{
			GameObject effectInstance = SpawnTrail(trailPrefab);
			effectInstance.transform.LookAt(targetTile.transform);

			StartCoroutine(MoveTrailToAndDestroy(effectInstance.transform,
												 targetTile.transform,
												 trailTravelTime));
		}

		// Trails travel in parallel, so one wait covers them all: four targets with
		// trailTravelTime 0.5 still take 0.5 seconds, and conversion starts as they arrive.
		yield return new WaitForSeconds(trailTravelTime);
	}

	private void ConvertTilesToCrystalBombs()
	{
		AbstractTile tile = null;
		foreach (AbstractTile targetTile in tilesToConvert)
		{
			//destroy normal tile and spawn trigger in the same position.
			tile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
					SpawnSpecificTileAt(targetTile.BoardPiece.BoardPosition,
										(int)SpecialTileType.CrystalBomb,
										destroyColor);

			// Keeps each new bomb flagged as not destructible until DestroyConvertedTiles reaches
			// it.
			tile.isDestructible = false;
			tilesToDestroy.Add(tile);

			targetTile.DestroyGameObject();
		}
	}

	private IEnumerator DestroyConvertedTiles()
	{
		foreach(AbstractTile tile in tilesToDestroy)
		{
			// The delay comes before every destruction, including the first: three bombs with
			// timeBetweenDestructions 0.2 are destroyed at 0.2, 0.4 and 0.6 seconds.
			yield return new WaitForSeconds(timeBetweenDestructions);

			tile.isDestructible = true;
			tile.Destroy(true, true, true, true);
		}
	}

	#endregion
}
