/*
 * Runs a crystal-bomb destroy effect that sends one or more trails from the owner tile to chosen
 * targets and destroys or hits them. InitAndLaunchEffect records the owner, its color and any
 * trigger tile swapped with it, then LogicChain plays the charge animation, finishes the owner and
 * launches trailsToLaunch trails. Targets are tiles from the owner's GetBestTarget, or board
 * pieces when a static event reports layered candidates for this owner. Subclasses move each trail
 * and call DestroyLogic or DestroyLogicForLayeredPiece on arrival. Once every trail is done,
 * OnEffectFinished runs the cleanup, which finishes the swapped trigger tile and destroys the
 * effect object.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;

public abstract class AbstractSWDestroyEffect_CrystalBomb : SWDestroyEffect
{
    /// <summary>
    /// Raised for every trail once a target is chosen; the tile can be null.
    /// </summary>
    public event System.Action<AbstractSWDestroyEffect_CrystalBomb ,AbstractTile> OnCrystalBombDecidedTarget;

    [SerializeField]
    public float absorbTime = 0.5f;
    [SerializeField]
    public float effectTravelSpeed = 10f;
    [Header("Number of Magnets")]
    public int trailsToLaunch = 1;
    [SerializeField]
    public float travelScaleMultiplier = 0.85f;
    [SerializeField]
    public float delayBeforeTravel = 1f;
    [SerializeField]
    public GameObject absorbParticlesPrefab;
    [SerializeField]
    public GameObject releaseParticlesPrefab;
    [SerializeField]
    public GameObject impactParticlesPrefab;
    [Space(5)]
    [SerializeField]
    public GameObject[] trailPrefabs;
    [SerializeField]
    public Ease easeForTrail;
    [SerializeField]
    public GameObject targetLockPrefab;
    [SerializeField]
    public float timeToDestroyAfterHit = 0;
    [SerializeField]
    public float timeDelaybetweenMagnets = 0;

    /// <summary>
    /// Owner position captured at init; every trail starts here, even after the owner tile is
    /// removed.
    /// </summary>
    protected Vector3 toInstantiatePosition;

    /// <summary>
    /// Overwritten on each trail, so coroutines get copies instead of reading these fields.
    /// </summary>
    private AbstractTile targetTile;
    private GameObject targetLock;
    /// <summary>
    /// Trigger effect of a swapped trigger tile, replayed at each target; null when no such
    /// combination applies.
    /// </summary>
    private GameObject futureEffect;

    /// <summary>
    /// Set when the swapped tile is directional, so DestroyLogic also destroys the target itself.
    /// </summary>
    private bool alsoDestroyTargetTile;

    /// <summary>
    /// Swapped tile kept only when it is a trigger, so cleanup can finish its destruction.
    /// </summary>
    private AbstractTile theOtherTile;

    protected abstract IEnumerator MoveTrailAndDoLogic(AbstractTile oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail);
    private bool isTargettingLayeredPiece;
    private List<AbstractBoardPiece> layeredPiecesForCandidates;
    private AbstractBoardPiece targetPiece;
    /// <summary>
    /// Subclass coroutines that move a trail to a tile or a piece and then run the matching destroy
    /// logic.
    /// </summary>
    protected abstract IEnumerator MoveTrailAndDoLogicForLayeredPiece(AbstractBoardPiece oneOfTheTargets, GameObject oneOfThetargetLocks, GameObject trail);


    protected override void Awake()
    {
        base.Awake();

        futureEffect = null;
        alsoDestroyTargetTile = false;
        theOtherTile = null;

        isTargettingLayeredPiece = false;
        targetPiece = null;

        // The handler is on a static event, so it is removed in OnDestroy to stop the event
        // holding this object.
        AbstractActionForCrystalBomb.OnTargettingPiecesAndNotTiles += HandleOnTargettingPiecesAndNotTiles;
        OnEffectFinished = OnCrystalBombDestroyEffectFinished;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        OnEffectFinished = null;
        AbstractActionForCrystalBomb.OnTargettingPiecesAndNotTiles -= HandleOnTargettingPiecesAndNotTiles;
        StopAllCoroutines();
    }

    /// <summary>
    /// Reads the target color from the owner, places the effect and its trail origin on the owner,
    /// and moves the effect under the FX pool before launching.
    /// </summary>
    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        if (ownerTile.theOtherTileSwitched != null && ownerTile.theOtherTileSwitched.isTrigger)
        {
            theOtherTile = ownerTile.theOtherTileSwitched;
        }

        destroyColor = ownerTile.tileColor;
        transform.position = ownerTile.transform.position;
        toInstantiatePosition = ownerTile.transform.position;

        transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

        // A swapped trigger whose tileType is not 5 gives the effect a future effect to replay at
        // targets.
        if (theOtherTile != null && theOtherTile.tileType != 5)
        {
            futureEffect = (ownerTile.theOtherTileSwitched as TriggerTile).triggerEffect;

            if (TileTypeAsset.isDirectional(ownerTile.theOtherTileSwitched))
            {
                alsoDestroyTargetTile = true;
            }
        }


        Launch();
    }

    /// <summary>
    /// Clears the owner reference, finishes the swapped trigger tile if there was one, then
    /// destroys the effect and the trails parented to it.
    /// </summary>
    private void OnCrystalBombDestroyEffectFinished(DestroyEffect sender)
    {
        ownerTile = null;

        if (theOtherTile != null)
        {
            (theOtherTile as TriggerTile).FinishDestruction();
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Only reports for this effect's owner count; the list is kept by reference and cleared once a
    /// piece is chosen.
    /// </summary>
    private void HandleOnTargettingPiecesAndNotTiles(List<AbstractBoardPiece> piecesForCandidates, AbstractTile _ownerTile)
    {
        if (ownerTile == _ownerTile)
        {
            layeredPiecesForCandidates = piecesForCandidates;
            isTargettingLayeredPiece = true;
        }
    }

    private void Launch()
    {
        StartCoroutine(LogicChain());
    }

    /// <summary>
    /// Combined triggers pool their points: owner 50 and partner 30 give the owner 80 and the
    /// partner 0.
    /// </summary>
    protected IEnumerator LogicChain()
    {

        if ((ownerTile as TriggerTile).isTriggerCombined)
        {
            ownerTile.numPoints = ownerTile.numPoints + ownerTile.theOtherTileSwitched.numPoints;
            ownerTile.theOtherTileSwitched.numPoints = 0;
        }

        RequestSFX(0);
        
        if (absorbParticlesPrefab != null && releaseParticlesPrefab != null)
        {
            // Waits for the absorb phase so the owner is finished only after it; without both
            // prefabs there is no wait.
            yield return StartCoroutine(SpawnAndLaunchAnimation());
        }

        (ownerTile as TriggerTile).FinishDestruction();

        if ((ownerTile as TriggerTile).isTriggerCombined)
        {
            // A combined partner is detached from its piece here; it is finished later by the
            // cleanup handler.
            ownerTile.theOtherTileSwitched.BoardPiece.RemoveTile();
        }
        
        // Every trail but the last runs concurrently; the loop waits only for the last, and the
        // earlier trails are awaited before the finish event fires.
        List<Coroutine> pendingTrails = new List<Coroutine>();
        for (int index = 0; index < trailsToLaunch; index++)
        {
            // The target is asked of the owner on every trail, so each trail can get a different
            // tile.
            targetTile = (ownerTile as CrystalBombTile).GetBestTarget();


            if (OnCrystalBombDecidedTarget != null)
            {
                OnCrystalBombDecidedTarget(this, targetTile);
            }



            // The branch is chosen by the flag HandleOnTargettingPiecesAndNotTiles sets; it is
            // reset at the end of the layered branch.
            if (!isTargettingLayeredPiece)
            {

                // Added before the null check, so a null target is also recorded.
                alreadyHitByEffectTile.Add(targetTile);

                if (targetTile != null)
                {
                    // Stops the player moving the tile while a trail is heading to it.
                    targetTile.IsUserMoveable = false;

                    SpawnTargetLockedGraphic();
                    GameObject trail = SpawnTrailAndPositionIt();

                    RequestSFX(1);


                    AbstractTile oneOfTheTargetTiles = targetTile;
                    GameObject oneOfTheTargetLocks = targetLock;


                    if (index == trailsToLaunch - 1)
                    {
                        yield return StartCoroutine(MoveTrailAndDoLogic(oneOfTheTargetTiles, oneOfTheTargetLocks, trail));

                    }
                    else
                    {
                        pendingTrails.Add(StartCoroutine(MoveTrailAndDoLogic(oneOfTheTargetTiles, oneOfTheTargetLocks, trail)));
                    }
                }

                // The pause follows every trail, the last included, whenever more than one is
                // launched.
                if (trailsToLaunch > 1)
                {
                    yield return new WaitForSeconds(timeDelaybetweenMagnets);
                }

            }
            else
            {
                // Draws candidates at random without putting them back; the first pass wants a
                // targetable piece whose tile is the chosen targetTile, the second takes any
                // targetable piece that allows falling.
                AbstractBoardPiece randomPiece = null;
                List<AbstractBoardPiece> auxiliarList = new List<AbstractBoardPiece>();
                auxiliarList.AddRange(layeredPiecesForCandidates);

                int randomIndex = 0;
                while (true)
                {
                    randomIndex = Random.Range(0, auxiliarList.Count);
                    randomPiece = auxiliarList[randomIndex];

                    if (randomPiece != null && !(randomPiece as Match3BoardPiece).cantBeTarget
                        && (randomPiece as Match3BoardPiece).AllowTileFalling
                        && randomPiece.Tile != null && randomPiece.Tile == targetTile)
                    {
                        targetPiece = randomPiece;
                        break;
                    }
                    auxiliarList.RemoveAt(randomIndex);
                    if (auxiliarList.Count == 0)
                        break;
                }

                // Runs only when the first pass found nothing, which needs targetPiece null from
                // the previous trail.
                if (targetPiece == null)
                {
                    auxiliarList.Clear();
                    auxiliarList.AddRange(layeredPiecesForCandidates);

                    while (true)
                    {
                        randomIndex = Random.Range(0, auxiliarList.Count);
                        randomPiece = auxiliarList[randomIndex];


                        if (randomPiece != null && !(randomPiece as Match3BoardPiece).cantBeTarget
                        && (randomPiece as Match3BoardPiece).AllowTileFalling)
                        {
                            targetPiece = randomPiece;
                            break;
                        }
                        auxiliarList.RemoveAt(randomIndex);
                        if (auxiliarList.Count == 0)
                            break;
                    }
                }

                // Marks the piece so it cannot be chosen again while this trail travels;
                // DestroyLogicForLayeredPiece clears the mark.
                if (targetPiece != null)
                {
                    (targetPiece as Match3BoardPiece).cantBeTarget = true;
                }

                // Clears the list passed by the event, so the next layered trail needs a new
                // report.
                layeredPiecesForCandidates.Clear();

                SpawnTargetLockedGraphicForLayeredPiece();
                GameObject trail = SpawnTrailAndPositionIt();

                RequestSFX(1);

                AbstractBoardPiece oneOfTheTargetPieces = targetPiece;
                GameObject oneOfTheTargetLocks = targetLock;
                // Reset so the next trail's first pass starts with no selection.
                targetPiece = null;


                if (index == trailsToLaunch - 1)
                {
                    yield return StartCoroutine(MoveTrailAndDoLogicForLayeredPiece(oneOfTheTargetPieces, oneOfTheTargetLocks, trail));

                }
                else
                {
                    pendingTrails.Add(StartCoroutine(MoveTrailAndDoLogicForLayeredPiece(oneOfTheTargetPieces, oneOfTheTargetLocks, trail)));
                }

                isTargettingLayeredPiece = false;
            }
        }


       

        // Waiting on each stored coroutine ensures no trail is still running when cleanup destroys
        // this object.
        foreach (Coroutine pending in pendingTrails)
        {
            yield return pending;
        }

        if (OnEffectFinished != null) {
            OnEffectFinished (this);
        }

    }

    /// <summary>
    /// Absorb particles last absorbTime, and the release burst starts only once they are gone, at
    /// the same spot.
    /// </summary>
    private IEnumerator SpawnAndLaunchAnimation()
    {

        GameObject absorbParticles = GameObject.Instantiate(absorbParticlesPrefab) as GameObject;
        absorbParticles.transform.position = transform.position;
        absorbParticles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        Destroy(absorbParticles, absorbTime);
        yield return new WaitForSeconds(absorbTime);


        GameObject releaseParticles = GameObject.Instantiate(releaseParticlesPrefab) as GameObject;
        releaseParticles.transform.position = transform.position;
        releaseParticles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        Destroy(releaseParticles, 5);


    }

    /// <summary>
    /// With a future effect, the partner's trigger effect plays at the target and the partner is
    /// destroyed with its destroy renderer removed; the target itself is destroyed only when
    /// directional or, with a partner of tileType 1, when the target is the AuxiliarPanelTile type.
    /// </summary>
    protected IEnumerator DestroyLogic(AbstractTile targetTile)
    {
        if (futureEffect != null)
        {
            SpawnInitAndLaunchCombinedEffect(ownerTile.theOtherTileSwitched,targetTile.transform.position);

            ownerTile.theOtherTileSwitched.tileGraphicController.NullifyDestroyRendererPrefab();
            (ownerTile.theOtherTileSwitched as TriggerTile).Destroy(true, true, true, true);

            if (alsoDestroyTargetTile)
            {
                targetTile.Destroy(true, true, true, true);
            }
            else
            {

                if (ownerTile.theOtherTileSwitched.tileType == 1)
                {
                    if (targetTile.tileType == Singleton<Match3Manager>.Instance.tileTypeAsset.GetTileByName("AuxiliarPanelTile"))
                    {
                        targetTile.Destroy(true, true, true, true);
                    }
                }
            }




        }
        else
        {
            targetTile.Destroy(true, true, true, true);
        }

        // Removing the target lets later effects hit this tile again.
        if (alreadyHitByEffectTile.Contains(targetTile))
        {
            alreadyHitByEffectTile.Remove(targetTile);
        }

        yield return null;
    }

    /// <summary>
    /// Destructible tiles not already being destroyed are destroyed; otherwise a LayeredBoardPiece
    /// takes a hit, and any other piece only logs.
    /// </summary>
    protected IEnumerator DestroyLogicForLayeredPiece(AbstractBoardPiece targetPiece)
    {
        if (futureEffect != null)
        {
            SpawnInitAndLaunchCombinedEffect(ownerTile.theOtherTileSwitched, targetPiece.transform.position);
            ownerTile.theOtherTileSwitched.tileGraphicController.NullifyDestroyRendererPrefab();
            (ownerTile.theOtherTileSwitched as TriggerTile).Destroy(true, true, true, true);
        }


        if (targetPiece.Tile != null)
        {
            if (targetPiece.Tile.isDestructible && !targetPiece.Tile.isDestroying)
            {
                targetPiece.Tile.Destroy(true, true, true, true);

                if (alreadyHitByEffectTile.Contains(targetPiece.Tile))
                {
                    alreadyHitByEffectTile.Remove(targetPiece.Tile);
                }
            }
            else
            {
                if (targetPiece is LayeredBoardPiece)
                {
                    (targetPiece as LayeredBoardPiece).HitPiece();
                }
                else
                {
                    Debug.LogError("The Magnet with target: " + targetPiece.BoardPosition + " did nothing");
                }
            }
        }
        //Hit the layered piece
        else
        {
            if (targetPiece is LayeredBoardPiece)
            {
                (targetPiece as LayeredBoardPiece).HitPiece();
            }
            else
            {
                Debug.LogError("The Magnet with target: " + targetPiece.BoardPosition + " did nothing");
            }
        }

        (targetPiece as Match3BoardPiece).cantBeTarget = false;


        yield return null;
    }

    /// <summary>
    /// The position is set after InitAndLaunchEffect, so it overrides wherever the init placed the
    /// effect.
    /// </summary>
    void SpawnInitAndLaunchCombinedEffect(AbstractTile tile, Vector3 position)
    {
        GameObject triggerEffectObject = null;
        DestroyEffect sc = null;

        triggerEffectObject = GameObject.Instantiate((tile as TriggerTile).triggerEffect) as GameObject;
        sc = triggerEffectObject.GetComponent<DestroyEffect>();
        sc.InitAndLaunchEffect(tile);
        triggerEffectObject.transform.position = position;

    }

    /// <summary>
    /// Impact particles sit in the FX pool and are removed after 5 seconds.
    /// </summary>
    protected void SpawnAndLaunchImpactEffect(Vector3 target)
    {
        GameObject impactParticles = GameObject.Instantiate(impactParticlesPrefab) as GameObject;
        impactParticles.transform.position = target;
        impactParticles.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        Destroy(impactParticles, 5);
    }

    private void SpawnTargetLockedGraphic()
    {
        targetLock = GameObject.Instantiate(targetLockPrefab) as GameObject;
        targetLock.transform.position = targetTile.transform.position;
        targetLock.transform.SetParent(targetTile.tileModelTransform);
    }

    /// <summary>
    /// A failure, such as having no target piece, is logged and the trail still launches.
    /// </summary>
    private void SpawnTargetLockedGraphicForLayeredPiece()
    {
        try
        {
            targetLock = GameObject.Instantiate(targetLockPrefab) as GameObject;
            targetLock.transform.position = targetPiece.transform.position;
            targetLock.transform.SetParent(targetPiece.transform);
        }
        catch (System.Exception e)
        {
            Debug.LogError("Error al instanciar el locked graphic " + e);
        }

    }

    /// <summary>
    /// Trail prefabs are indexed from color 1, so destroyColor 3 picks trailPrefabs[2]; parenting
    /// here ties the trail's lifetime to the effect.
    /// </summary>
    private GameObject SpawnTrailAndPositionIt()
    {
        GameObject trail = GameObject.Instantiate(trailPrefabs[destroyColor - 1]) as GameObject;
        trail.transform.position = toInstantiatePosition;
        trail.transform.SetParent(transform);

        return trail;
    }


    /// <summary>
    /// Unlike the color bomb's version, the skip depends on the trail's target being a blocker, not
    /// on the piece's current tile; only every other neighbor entry is checked.
    /// </summary>
    protected void TryToColateralHitBlockers(Match3BoardPiece auxPiece, AbstractTile oneOfTheTargets)
    {
        if (auxPiece != null)
        {
            for (int index = 0; index < auxPiece.neighbors.Length; index = index + 2)
            {
                if (auxPiece.neighbors[index] != null && auxPiece.neighbors[index].Tile != null && auxPiece.neighbors[index].Tile is BlockerTile && !(oneOfTheTargets is BlockerTile))
                {
                    if ((auxPiece.neighbors[index].Tile as BlockerTile).hasColateralHits)
                    {
                        auxPiece.neighbors[index].Tile.Destroy(true, true, true, true);
                    }

                }
            }
        }
    }
}
