/*
 * Renders a quicksand blocker made of regenerating sand layers over non-regenerating rock layers,
 * and plays the particles and sounds for hits, regrowth and an upcoming regrowth. Init reads the
 * layer counts and the owner tile and subscribes to the regenerator's one-turn warning, which
 * OnDestroy removes. Start swaps the serialized particle prefabs for map-specific ones from an
 * asset bundle. HitBlocker strips sand before rock and RegenBlocker adds sand back, both going
 * through SetGraphicToShow. A single warning particle is kept in preRegenPart until the next layer
 * change stops it.
 */
using System.Collections;
using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine;
using ObnoNex.Utils;
using UnityEngine;

public class QuickSandRenderer : AbstractBlockerRenderer
{
	public Sprite[] sandSprites;

	public Sprite[] nonRegenSprites;

	public SpriteRenderer[] nonRegenSpriteRenderers;

	public GameObject regenParticle;

	public GameObject regenHitParticle;

	public GameObject nonRegenHitParticle;

	public GameObject destroyEffectParticle;

	public GameObject readyToRegenParticle;

	public SpriteRenderer topLayerAppearRenderer;

	public float topLayerRegenAnimTime = 0.2f;

	private int layersRegen;

	private int layersNonRegen;

	private int totalLayers;

	private GameObject preRegenPart;

	private const string QUICKSAND_KEY = "tiles/{0}/quicksand";

	public string rockHitAudioEvent = "Board_Effect_RemoveRock_Quicksand";

	public string sandHitAudioEvent = "Board_Effect_RemoveSand_Quicksand";

	protected override void Start()
	{
		base.Start();
		StartCoroutine(UpdateParticles());
	}

	private void OnDestroy()
	{
		BlockersRegeneratorController.OnBlockerIsOneTurnToRegen -= HandleOnBlockerIsOneTurnToRegen;
	}

	public override void Init(params object[] initParameters)
	{
		UpdateSprites();
		// Parameters are read by position: index 0 is the total layer count, 2 the rock layer
		// count and 3 the owner tile; for example 5 total with 2 rock gives 3 sand layers.
		totalLayers = (int)initParameters[0];
		layersNonRegen = (int)initParameters[2];
		ownerTile = (AbstractTile)initParameters[3];
		layersRegen = totalLayers - layersNonRegen;
		preRegenPart = null;
		if (layersNonRegen > totalLayers)
		{
			layersNonRegen = totalLayers;
		}
		for (int i = 0; i < nonRegenSpriteRenderers.Length; i++)
		{
			// Each rock renderer gets either nonRegenSprites[i] or nonRegenSprites[i + 3] at
			// random, so nonRegenSprites needs at least three more entries than there are
			// renderers.
			nonRegenSpriteRenderers[i].sprite = nonRegenSprites[i + ((UnityEngine.Random.Range(0, 10000) % 2 != 0) ? 3 : 0)];
		}
		// Hides rock renderers whose index is at or above the rock layer count, so with 2 rock
		// layers only renderers 0 and 1 stay visible.
		for (int num = nonRegenSpriteRenderers.Length - 1; num >= 0; num--)
		{
			if (layersNonRegen <= num && nonRegenSpriteRenderers[num].gameObject.activeSelf)
			{
				nonRegenSpriteRenderers[num].gameObject.SetActive(false);
			}
		}
		SetGraphicToShow();
		BlockersRegeneratorController.OnBlockerIsOneTurnToRegen += HandleOnBlockerIsOneTurnToRegen;
	}

	private void UpdateSprites()
	{
		for (int i = 0; i < sandSprites.Length; i++)
		{
			sandSprites[i] = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(sandSprites[i].name);
		}
		for (int j = 0; j < nonRegenSprites.Length; j++)
		{
			nonRegenSprites[j] = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(nonRegenSprites[j].name);
		}
	}

	private IEnumerator UpdateParticles()
	{
		// The bundle path follows QUICKSAND_KEY with the current map name lowercased; each prefab
		// is looked up by its serialized name and replaced only when the lookup returns an object.
		string bundle = string.Format("tiles/{0}/quicksand", Singleton<DordaTo>.Instance.memoryCard.user.GetCurrentMap().ToLower());
		if (!Singleton<DordaTo>.Instance.configuration.assetBundles.IsPrefabsExcluded(bundle))
		{
			yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, regenParticle.name, delegate(GameObject go)
			{
				if (go != null)
				{
					regenParticle = go;
				}
			}));
			yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, regenHitParticle.name, delegate(GameObject go)
			{
				if (go != null)
				{
					regenHitParticle = go;
				}
			}));
			yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, nonRegenHitParticle.name, delegate(GameObject go)
			{
				if (go != null)
				{
					nonRegenHitParticle = go;
				}
			}));
			yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, readyToRegenParticle.name, delegate(GameObject go)
			{
				if (go != null)
				{
					readyToRegenParticle = go;
				}
			}));
			yield return StartCoroutine(Singleton<RenneZoUtils>.Instance.WaitGetAssetFromBundleAsync(bundle, destroyEffectParticle.name, delegate(GameObject go)
			{
				if (go != null)
				{
					destroyEffectParticle = go;
				}
			}));
		}
	}

	public override void HitBlocker()
	{
		if (layersRegen > 0)
		{
			LaunchParticle(regenHitParticle);
			layersRegen--;
			AudioEventsBroadcaster.SendAudioEvent(sandHitAudioEvent, MasterSoundManager.EventOption.PLAY);
		}
		else
		{
			LaunchParticle(nonRegenHitParticle);
			layersNonRegen--;
			if (layersNonRegen == 0)
			{
				LaunchParticle(destroyEffectParticle);
			}
			AudioEventsBroadcaster.SendAudioEvent(rockHitAudioEvent, MasterSoundManager.EventOption.PLAY);
		}
		// Graphics are updated only while a layer remains; on the last hit the destroy particle
		// has already been launched.
		if (layersRegen + layersNonRegen > 0)
		{
			SetGraphicToShow();
		}
		StopPreRegenerateEffect();
	}

	public override void RegenBlocker()
	{
		// Sand regrows only while at least one sand layer is left; once all sand is gone, this
		// does nothing.
		if (layersRegen > 0)
		{
			layersRegen++;
			LaunchParticle(regenParticle);
			// Reaching the last sand sprite index plays the fade-in for the top layer instead of
			// swapping the sprite at once.
			if (layersRegen == sandSprites.Length)
			{
				StartCoroutine(AnimateTopLayerRegeneration());
			}
			else
			{
				SetGraphicToShow();
			}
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
		if (layersRegen > 0 && layersRegen + layersNonRegen < totalLayers)
		{
			StartPreRegenerateEffect();
		}
	}

	private void HandleOnBlockerIsOneTurnToRegen(BlockerTile obj)
	{
		if (obj == ownerTile)
		{
			StartPreRegenerateEffect();
		}
	}

	private void SetGraphicToShow()
	{
		// Sand sprites are indexed by the remaining sand layers, so 3 sand layers shows
		// sandSprites[2].
		if (layersRegen > 0)
		{
			spriteRenderer.sprite = sandSprites[layersRegen - 1];
			return;
		}
		// The first call with no sand left only hides the sand renderer and returns; rock
		// renderers are trimmed on later calls.
		if (spriteRenderer.enabled)
		{
			spriteRenderer.enabled = false;
			return;
		}
		for (int num = nonRegenSpriteRenderers.Length - 1; num >= 0; num--)
		{
			if (layersNonRegen <= num && nonRegenSpriteRenderers[num].gameObject.activeSelf)
			{
				nonRegenSpriteRenderers[num].gameObject.SetActive(false);
			}
		}
	}

	private IEnumerator AnimateTopLayerRegeneration()
	{
		float value = 0f;
		float originTime = Time.fixedTime;
		while (value < 1f)
		{
			float num = Time.fixedTime - originTime;
			// Lerp clamps its third argument, so alpha climbs from 0 to 1 over one second of fixed
			// time no matter what topLayerRegenAnimTime is; that value is only the pause
			// afterwards.
			value = Mathf.Lerp(0f, 1f, num);
			if (topLayerAppearRenderer != null && topLayerAppearRenderer.material != null)
			{
				topLayerAppearRenderer.material.SetFloat("_Alpha", value);
			}
			yield return null;
		}
		yield return new WaitForSeconds(topLayerRegenAnimTime);
		spriteRenderer.sprite = sandSprites[layersRegen - 1];
		if (topLayerAppearRenderer != null && topLayerAppearRenderer.material != null)
		{
			topLayerAppearRenderer.material.SetFloat("_Alpha", 0f);
		}
	}

	private void StartPreRegenerateEffect()
	{
		// This guard keeps at most one warning effect per blocker even when both the event and
		// OneTurnFromRegenerating fire.
		if (preRegenPart == null)
		{
			preRegenPart = Object.Instantiate(readyToRegenParticle);
			preRegenPart.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
			preRegenPart.transform.position = base.transform.position;
		}
	}

	private void StopPreRegenerateEffect()
	{
		if (preRegenPart != null)
		{
			ParticleSystem[] componentsInChildren = preRegenPart.GetComponentsInChildren<ParticleSystem>();
			foreach (ParticleSystem particleSystem in componentsInChildren)
			{
				ParticleSystem.EmissionModule emission = particleSystem.emission;
				// Setting emission to zero lets particles already emitted play out before the
				// object is destroyed three seconds later.
				emission.rate = new ParticleSystem.MinMaxCurve
				{
					constantMin = 0f,
					constantMax = 0f
				};
			}
			Object.Destroy(preRegenPart, 3f);
			preRegenPart = null;
		}
	}

	private void LaunchParticle(GameObject goParticle)
	{
		if (goParticle != null)
		{
			// Each one-shot particle is spawned under the shared fx pool at this tile's position
			// and destroyed after three seconds.
			GameObject gameObject = Object.Instantiate(goParticle);
			gameObject.transform.parent = Singleton<Match3Manager>.Instance.fxPool;
			gameObject.transform.position = base.transform.position;
			gameObject.SetActive(true);
			Object.Destroy(gameObject, 3f);
		}
	}
}
