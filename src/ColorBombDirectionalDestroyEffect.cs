/*
 * Runs a color bomb combined with a directional tile. After optional absorb and explosion
 * particles, it captures the owner's target normal tiles, finishes the owner, destroys the swapped
 * tile and sends a trail to each target. Once the trails arrive, each target is replaced by a
 * horizontal or vertical tile of the owner's destroy color, chosen at random, and those tiles are
 * destroyed one per timeBetweenDestructions. InitAndLaunchEffect must run first to set the owner,
 * color and absorb duration, and the finished callback destroys this effect's GameObject.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColorBombDirectionalDestroyEffect : DestroyEffect
{
	public GameObject absorbingEnergyParticlesPrefab;

	public GameObject explosionParticlesPrefab;

	[Space(5f)]
	public GameObject trailPrefab;

	public float trailTravelTime;

	[Space(5f)]
	public float timeBetweenDestructions;

	private List<AbstractTile> tilesToConvert;

	private List<AbstractTile> tilesToDestroy;

	private float absorbDuration;

	protected override void Awake()
	{
		base.Awake();

		tilesToDestroy = new List<AbstractTile>();

		OnEffectFinished = OnColorBombDirectionalDestroyEffectFinished;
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
		destroyColor = (ownerTile as TriggerTile).destroyColor;

		transform.position = ownerTile.transform.position;
		transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

		if (absorbingEnergyParticlesPrefab != null)
		{
			absorbDuration = absorbingEnergyParticlesPrefab.GetComponent<ParticleSystem>().duration;
		}

		Launch();
	}

	private void OnColorBombDirectionalDestroyEffectFinished(DestroyEffect sender)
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

		// Captured after the absorb animation, so the list reflects the board at that moment.
		tilesToConvert = (ownerTile as ColorBombTile).GetTargetNormalTiles();

		(ownerTile as ColorBombTile).FinishDestruction();
		
		// The swapped tile is destroyed with its first argument false, unlike the converted tiles
		// later.
		ownerTile.theOtherTileSwitched.Destroy(false, true, true, true);

		RequestSFX(1);

		yield return StartCoroutine(SpawnTrailsAndSetInMotion());

		ConvertTilesToDirectionals();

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

		yield return new WaitForSeconds(trailTravelTime);
	}

	private void ConvertTilesToDirectionals()
	{
		AbstractTile tile = null;
		foreach (AbstractTile targetTile in tilesToConvert)
        {
            if (targetTile == null) { continue; }

			//destroy normal tile and spawn directional in the same position.
			int decision = Random.Range(0, 2);
			if (decision == 0)
			{
				tile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
						SpawnSpecificTileAt(targetTile.BoardPiece.BoardPosition,
											(int)SpecialTileType.Horizontal,
											destroyColor);
				tilesToDestroy.Add(tile);
			}
			else
			{
				tile = Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.
						SpawnSpecificTileAt(targetTile.BoardPiece.BoardPosition,
											(int)SpecialTileType.Vertical,
											destroyColor);
				tilesToDestroy.Add(tile);
			}

			// Applies to whichever tile was just spawned; it stays not destructible until
			// DestroyConvertedTiles reaches it.
			tile.isDestructible = false;
			targetTile.DestroyGameObject();
		}
	}

	private IEnumerator DestroyConvertedTiles()
	{
		foreach(AbstractTile tile in tilesToDestroy)
		{
            // Missing tiles are skipped before the wait, so they add no delay to the sequence.
            if (tile == null) { continue; }

			yield return new WaitForSeconds(timeBetweenDestructions);

            // Checked again because the tile may have been destroyed elsewhere during the wait.
            if (tile != null)
            {
                (tile as DirectionalDestroyTile).dontLaunchEffect = false;

                tile.isDestructible = true;
                tile.Destroy(true, true, true, true);
            }
		}
	}

	#endregion
}
