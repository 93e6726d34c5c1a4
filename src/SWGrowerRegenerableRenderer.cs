/*
 * Draws a layered blocker whose regenerable layers are shown with one of two fire objects and
 * whose non-regenerable layers are shown with sprites. Init reads the layer counts and the owner
 * tile, picks random low and high fire prefabs, sets the visible graphic and subscribes to the
 * regeneration warning. HitBlocker strips regenerable layers before non-regenerable ones, and
 * RegenBlocker adds regenerable layers back; both refresh the graphic and stop the warning
 * particle. UpdateParticles replaces each particle prefab with a same-named asset from the current
 * map's bundle when the load finds one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.AppManager;

public class SWGrowerRegenerableRenderer : AbstractBlockerRenderer 
{
	public GameObject[] HI_Prefabs;
    public GameObject[] LOW_Prefabs;
    protected GameObject[] regenPrefabs;

	public Sprite[] nonRegenSprites;

	public SpriteRenderer[] nonRegenSpriteRenderers;

	public GameObject regenParticle;

	public GameObject regenHitParticle;

	public GameObject nonRegenHitParticle;

	public GameObject destroyEffectParticle;

	public GameObject readyToRegenParticle;

	public float topLayerRegenAnimTime = 0.2f;

	public SpriteRenderer topLayerAppearRenderer;

	public string rockHitAudioEvent = "Board_Effect_RemoveRock_Quicksand";

	public string sandHitAudioEvent = "Board_Effect_RemoveSand_Quicksand";

	public string growAudioEvent;

	public string bundlePath = "tiles/{0}/quicksand";

	/// <summary>
	/// Fire objects toggled by ShowFirePrefab; indexing them by FireTier lines up only when both
	/// the low and the high object were created.
	/// </summary>
	private List<GameObject> regenGOs = new List<GameObject>();

	private int layersRegen;

	private int layersNonRegen;

	private int totalLayers;

	// Preparations for regeneration
	private GameObject preRegenPart;

    private GameObject currentGO;

    #region CONTRUCTORS_AND_DESTRUCTORS
	void OnDestroy()
	{
		BlockersRegeneratorController.OnBlockerIsOneTurnToRegen -= HandleOnBlockerIsOneTurnToRegen;
	}
    #endregion

    //--------------------------
	#region PUBLIC_METHODS
	override public void Init(params object[] initParameters)
	{
		UpdateSprites();
		StartCoroutine(UpdateParticles());

		// Expected parameters are [0] total layers, [2] non-regenerable layers and [3] owner tile;
		// [1] is not read here. The regenerable count is the remainder, e.g. 3 total with 1
		// non-regenerable gives 2 regenerable.
		totalLayers = (int)initParameters[0];
        layersNonRegen = (int)initParameters[2];
        ownerTile = (AbstractTile)initParameters[3];
        layersRegen = totalLayers - layersNonRegen;

        preRegenPart = null;

		if(layersNonRegen > totalLayers)
			layersNonRegen = totalLayers;


		for(int i = 0; i < nonRegenSpriteRenderers.Length; i++)
		{
			// Each renderer randomly takes sprite i or sprite i + 3, an even-or-odd 50/50 roll, so
			// renderer i needs at least i + 4 sprites; e.g. three renderers need six.
			if (nonRegenSprites.Length > i + 3)
				nonRegenSpriteRenderers[i].sprite = nonRegenSprites[i + ((Random.Range(0, 10000) % 2 == 0) ? 0 : 3)];
			else
				Debug.LogError("COULD NOT UPDATE nonRegenSpriteRenderers[" + i + "].sprite");
		}

		// Hides renderers at indexes at or above the non-regenerable count; with 1 such layer and
		// three renderers, indexes 1 and 2 are hidden.
		for(int i = nonRegenSpriteRenderers.Length -1 ; i >= 0 ; i--)
		{
			if(layersNonRegen > i)
				continue;

			if(nonRegenSpriteRenderers[i].gameObject.activeSelf)
				nonRegenSpriteRenderers[i].gameObject.SetActive(false);
		}

        CreateFirePrefabs();
        SetGraphicToShow();
		BlockersRegeneratorController.OnBlockerIsOneTurnToRegen += HandleOnBlockerIsOneTurnToRegen;
	}

    /// <summary>
    /// Both prefab lists must be non-empty, because the random index is used without a check.
    /// </summary>
    private void CreateRandomFirePrefabs()
    {
        regenPrefabs = new GameObject[(int)FireTier.Count];
        int lowIndex = UnityEngine.Random.Range(0, LOW_Prefabs.Length);
        GameObject low = CreatePrefab(LOW_Prefabs[lowIndex]);
        if(low != null)
        {
            regenPrefabs[(int)FireTier.LOW] = low;
        }
        int hiIndex = UnityEngine.Random.Range(0, HI_Prefabs.Length);
        GameObject hi = CreatePrefab(HI_Prefabs[hiIndex]);
        if(hi != null)
        {
            regenPrefabs[(int)FireTier.HI] = hi;
        }
    }

	/// <summary>
	/// Re-applies the prefab's local position after SetParent, which keeps the world position of
	/// the spawned object.
	/// </summary>
	private GameObject CreatePrefab(GameObject prefab)
	{
		GameObject go = null;
		if(prefab != null)
		{
			Vector3 prefabLocalPos = prefab.transform.localPosition;
            go = GameObject.Instantiate(prefab) as GameObject;
        	go.transform.SetParent(transform);
        	go.transform.localPosition = prefabLocalPos;
            go.SetActive(false);
		}
        return go;
	}

    private void CreateFirePrefabs()
    {
        CreateRandomFirePrefabs();
        foreach(GameObject emblem in regenPrefabs)
        {
            if(emblem != null)    
                regenGOs.Add(emblem);
        }
    }

    enum FireTier
    {
        LOW = 0,
        HI,
        Count
    }
    /// <summary>
    /// Layer 1 shows the low fire and layer 2 the high fire; any other value hides both.
    /// </summary>
    private void ShowFirePrefab(int layer)
    {
        if(regenGOs != null && regenGOs.Count > 0)
        {
            if(layer == 1)
            {
                currentGO = regenGOs[(int)FireTier.LOW];
            }
            if(layer == 2)
            {
                currentGO = regenGOs[(int)FireTier.HI];
            }
            regenGOs[(int)FireTier.LOW].SetActive((layer == 1));
            regenGOs[(int)FireTier.HI].SetActive((layer == 2));
        }
    }

    private void UpdateSprites()
	{
    }

	/// <summary>
	/// If the bundle's prefabs are excluded, the inspector assets are kept. Otherwise each non-null
	/// field is loaded by its asset name, one load after another, and replaced only when the load
	/// returns an object.
	/// </summary>
	private IEnumerator UpdateParticles()
	{
		string bundle = string.Format(bundlePath, ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower());

		if(ElmeNex.Core.Utils.Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle))
			yield break;

		if(regenParticle != null)
			yield return StartCoroutine(ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, regenParticle.name,
				                              (obj) => {
					if(obj != null)
						regenParticle = obj;
				}
			));

		if(regenHitParticle != null)
			yield return StartCoroutine(ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, regenHitParticle.name,
				                              (obj) => {
					if(obj != null)
						regenHitParticle = obj;
				}
			));

		if(nonRegenHitParticle != null)
			yield return StartCoroutine(ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, nonRegenHitParticle.name,
				                              (obj) => {
					if(obj != null)
						nonRegenHitParticle = obj;
				}
			));

		if(readyToRegenParticle != null)
			yield return StartCoroutine(ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, readyToRegenParticle.name,
				                              (obj) => {
					if(obj != null)
						readyToRegenParticle = obj;
				}
			));

		if(destroyEffectParticle != null)
			yield return StartCoroutine(ElmeNex.Core.Utils.Singleton<ObnoNex.Utils.RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync<GameObject>(bundle, destroyEffectParticle.name,
				                              (obj) => {
					if(obj != null)
						destroyEffectParticle = obj;
				}
			));
	}

	/// <summary>
	/// Regenerable layers take hits first. Example with 2 regenerable and 1 non-regenerable: the
	/// first two hits play the sand sound; the third plays the rock sound, takes the
	/// non-regenerable count to 0 and launches the destroy effect. Afterwards the warning particle
	/// is stopped, and OneTurnFromRegenerating may start it again.
	/// </summary>
	public override void HitBlocker()
	{
		if(layersRegen > 0)
		{
			LaunchParticle(regenHitParticle);
			layersRegen--;
			AudioEventsBroadcaster.SendAudioEvent(sandHitAudioEvent, MasterSoundManager.EventOption.PLAY);
        }
        else
        {
            LaunchParticle(nonRegenHitParticle);
            layersNonRegen--;

			if(layersNonRegen == 0)
				LaunchParticle(destroyEffectParticle);

			AudioEventsBroadcaster.SendAudioEvent(rockHitAudioEvent, MasterSoundManager.EventOption.PLAY);
        }
        
        if (layersRegen + layersNonRegen > 0)
        {
            SetGraphicToShow();
        }

		StopPreRegenerateEffect();

		// Animate
		SetGraphicToShow();

		OneTurnFromRegenerating();
	}

    /// <summary>
    /// Regrows only while at least one regenerable layer remains, so a blocker reduced to
    /// non-regenerable layers never grows back. Reaching the length of regenPrefabs (2) plays the
    /// fade coroutine first; lower counts update the graphic at once.
    /// </summary>
    public override void RegenBlocker()
	{
		if(layersRegen > 0)
		{
			layersRegen++;

			LaunchParticle(regenParticle);

            if(layersRegen == regenPrefabs.Length)
            {
               StartCoroutine(AnimateTopLayerRegeneration());
            }
			else
            {
				SetGraphicToShow();
			}

			AudioEventsBroadcaster.SendAudioEvent(growAudioEvent, MasterSoundManager.EventOption.PLAY);

			StopPreRegenerateEffect();
        }
    }

	public override void SilentChangeOfLayers(int newLayers)
	{
		layersRegen = newLayers;
		SetGraphicToShow();
		StopPreRegenerateEffect();
	}

	public override void OneTurnFromRegenerating()
	{
		base.OneTurnFromRegenerating();

		// Warns only when a regenerable layer remains and the blocker is below its total, so there
		// is room to grow.
		if(layersRegen > 0 && layersRegen + layersNonRegen < totalLayers)
			StartPreRegenerateEffect();
	}

	private void HandleOnBlockerIsOneTurnToRegen (BlockerTile obj)
	{
		if(obj == ownerTile)
			StartPreRegenerateEffect();
	}

	public void SetGraphicToShow()
	{
        // The owner must be a MetalBlockerTile; its layer count, not this renderer's counters,
        // picks the fire object.
        int layers = (ownerTile as MetalBlockerTile).NumLayers;
		if(layersRegen > 0)
		{
            ShowFirePrefab(layers);
        }
        else
		{
			// Once the regenerable layers are gone, the first call only hides the main sprite; the
			// extra non-regenerable sprites are hidden on a later call, when the main sprite is
			// already off.
			if(spriteRenderer.enabled)
				spriteRenderer.enabled = false;
			else
			{
				for(int i = nonRegenSpriteRenderers.Length -1 ; i >= 0 ; i--)
				{
					if(layersNonRegen > i)
						continue;

					if(nonRegenSpriteRenderers[i].gameObject.activeSelf)
						nonRegenSpriteRenderers[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Lerp clamps its factor at 1, so _Alpha rises from 0 to 1 over about one second of fixed
	/// time; e.g. 0.5 s in gives 0.5. After a further topLayerRegenAnimTime, the fire for the
	/// current regenerable count is shown and _Alpha returns to 0.
	/// </summary>
	IEnumerator AnimateTopLayerRegeneration()
	{
		float value = 0.0f;
		float originTime = Time.fixedTime;
		while(value < 1.0f)
		{
			float currentTime = Time.fixedTime - originTime;
			value = Mathf.Lerp(0.0f, 1.0f, currentTime);

			if(topLayerAppearRenderer != null && topLayerAppearRenderer.material != null)
				topLayerAppearRenderer.material.SetFloat("_Alpha", value);

			yield return null;
		}

		yield return new WaitForSeconds(topLayerRegenAnimTime);

        ShowFirePrefab(layersRegen);
		if(topLayerAppearRenderer != null && topLayerAppearRenderer.material != null)
			topLayerAppearRenderer.material.SetFloat("_Alpha", 0.0f);
	}

	/// <summary>
	/// Only one warning particle exists at a time; starting again while one is alive does nothing.
	/// </summary>
	private void StartPreRegenerateEffect()
	{
		if(preRegenPart == null && readyToRegenParticle != null)
		{
			preRegenPart = Instantiate(readyToRegenParticle) as GameObject;
			preRegenPart.transform.SetParent(Match3Manager.Instance.fxPool);
			preRegenPart.transform.position = this.transform.position;
		}
	}

	/// <summary>
	/// Zeroing emission lets the live particles finish before the object is destroyed three seconds
	/// later. Clearing the field lets the next start create a new particle at once.
	/// </summary>
	private void StopPreRegenerateEffect()
	{
		if(preRegenPart != null)
		{
			ParticleSystem[] particles = preRegenPart.GetComponentsInChildren<ParticleSystem>();
			foreach(ParticleSystem p in particles)
			{
				var e = p.emission;
				e.rate = new ParticleSystem.MinMaxCurve(){constantMin = 0, constantMax = 0};
			}
			Destroy(preRegenPart, 3.0f);
			preRegenPart = null;
		}
	}

	/// <summary>
	/// One-shot effect placed at this renderer's position in the shared effects pool and destroyed
	/// after three seconds; a null prefab is skipped.
	/// </summary>
	private void LaunchParticle(GameObject goParticle)
	{
		if(goParticle != null)
		{
			GameObject particle = Instantiate(goParticle) as GameObject;
			particle.transform.parent = Match3Manager.Instance.fxPool;
			particle.transform.position = this.transform.position;
			particle.SetActive(true);

			Destroy(particle, 3.0f);
		}
	}
	#endregion
}
