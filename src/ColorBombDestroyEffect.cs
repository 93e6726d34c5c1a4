/*
 * Runs a color bomb's single-color blast as a coroutine chain. After optional absorb and explosion
 * particles, it gathers the owner's tiles of its color, reports them through the static
 * OnTileListDestroyedByEffect event, and the owner finishes destruction. A trail then flies to
 * each target, and when trailTravelTime has passed every listed tile is destroyed, with collateral
 * hits on bordering blockers. InitAndLaunchEffect sets the owner, color and absorb duration before
 * the chain starts, and the finished callback destroys this effect's GameObject.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ColorBombDestroyEffect : DestroyEffect
{
	public GameObject absorbingEnergyParticlesPrefab;

	public GameObject explosionParticlesPrefab;

	[Space(5f)]
	public GameObject trailPrefab;

	public float trailTravelTime;

	/// <summary>
	/// Not created in Awake; LogicChain assigns the owner's color targets to it, so it is null
	/// until that step.
	/// </summary>
	private List<AbstractTile> tilesToDestroy;

	private float absorbDuration;

	protected override void Awake()
	{
		base.Awake();

		OnEffectFinished = OnColorBombDestroyEffectFinished;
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

	private void OnColorBombDestroyEffectFinished(DestroyEffect sender)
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

        tilesToDestroy = (ownerTile as ColorBombTile).GetTargetTilesByColor();
        // Listeners get the list before the owner finishes destruction and before any target is
        // destroyed.
        if (DestroyEffect.OnTileListDestroyedByEffect != null)
        {
            DestroyEffect.OnTileListDestroyedByEffect(tilesToDestroy, ownerTile);
        }

        (ownerTile as ColorBombTile).FinishDestruction();

        RequestSFX(1);

        yield return StartCoroutine(SpawnTrailsAndSetInMotion());

        // Runs only after the trails have had trailTravelTime to reach their targets.
        DestroyTargetTiles(tilesToDestroy);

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
		// The absorb particles were scheduled for destruction after the same delay, so they are
		// gone as the explosion spawns.
		yield return new WaitForSeconds(absorbDuration);

		GameObject releaseParticles = Instantiate(explosionParticlesPrefab);
		releaseParticles.transform.position = ownerTile.transform.position;
		releaseParticles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		// The explosion is parented to the fx pool rather than the owner tile and is removed after
		// five seconds.
		Destroy(releaseParticles, 5);
    }

    private IEnumerator SpawnTrailsAndSetInMotion()
	{
		//spawn trail and set it in motion towards every tile in list
		foreach (AbstractTile targetTile in tilesToDestroy)
		{
            // Null entries get no trail; DestroyTargetTiles skips them the same way.
            if (targetTile != null)
            {
                GameObject effectInstance = SpawnTrail(trailPrefab);
                effectInstance.transform.LookAt(targetTile.transform);

                StartCoroutine(MoveTrailToAndDestroy(effectInstance.transform,
                                                     targetTile.transform,
                                                     trailTravelTime));
            }
		}

		yield return new WaitForSeconds(trailTravelTime);
	}

    protected void DestroyTargetTiles(List<AbstractTile> tilesToDestroy)
    {
        foreach (AbstractTile targetTile in tilesToDestroy)
        {
            if (targetTile != null)
            {
                Match3BoardPiece piece = targetTile.BoardPiece as Match3BoardPiece;
				if (piece != null)
                {
                    // Steps by two, so only even neighbor indices are checked; with an eight-entry
                    // array, that is 0, 2, 4 and 6.
                    for (int direction = 0; direction < piece.neighbors.Length; direction += 2)
                    {
                        if (piece.neighbors[direction] != null &&
                            piece.neighbors[direction].Tile != null)
                        {
                            // A bordering blocker is hit only when the target is not itself a
                            // blocker and the blocker has hasColateralHits set.
                            if (piece.neighbors[direction].Tile is BlockerTile && !(targetTile is BlockerTile))
                            {
                                if ((piece.neighbors[direction].Tile as BlockerTile).hasColateralHits)
                                {
                                    piece.neighbors[direction].Tile.Destroy(true, true, true, true);
                                }
                            }
                        }
                    }
                }

                // The target goes after its bordering blockers have been hit.
                targetTile.Destroy(true, true, true, true);
            }
        }
    }

    private IEnumerator WaitForAllTrailsToBeDestroyedToFinish()
    {
        bool areAllNull = false;

        while (true)
        {
            areAllNull = true;

            foreach (GameObject trail in trails)
            {
                if (trail != null)
                {
                    areAllNull = false;
                    break;
                }
            }

            yield return null;

            if (areAllNull) { break; }
        }

        Destroy(gameObject);
    }

    #endregion
}
