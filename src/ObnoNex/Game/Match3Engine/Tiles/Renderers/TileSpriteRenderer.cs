using System.Collections;
using UnityEngine;

/// <summary>
/// The graphics of a tile. Init receives the owner tile (first parameter; blocker renderers take
/// more). With hasAppearEffect the graphics appear once the board is shown, after a random delay up
/// to the board's maxTimeDelayedForTilesToAppear.
/// </summary>
public class TileSpriteRenderer : MonoBehaviour
{
	[Header("Tile renderer")]
	public SpriteRenderer spriteRenderer;
	public bool hasAppearEffect;
	public float appearTime = 0.4f;
	public ParticleSystem[] tileParticles = new ParticleSystem[0];

	[System.NonSerialized]
	public AbstractTile ownerTile;

	protected virtual void Reset()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	protected virtual void Awake()
	{
		if (spriteRenderer == null)
		{
			Reset();
		}
	}

	protected virtual void Start()
	{
		if (!hasAppearEffect)
		{
			return;
		}

		Match3BoardRenderer boardRenderer = ownerTile != null ? ownerTile.boardRenderer as Match3BoardRenderer : null;
		if (boardRenderer != null && boardRenderer.HasToWaitToDoAppearEffect)
		{
			DelayedExecuteAppearEffect();
		}
		else
		{
			ExecuteAppearEffect();
		}
	}

	public virtual void Init(params object[] initParameters)
	{
		foreach (object parameter in initParameters)
		{
			if (parameter is AbstractTile)
			{
				ownerTile = (AbstractTile)parameter;
				break;
			}
		}
	}

	/// <summary>
	/// The default entry: the sprite fades in over appearTime and the tile particles start.
	/// </summary>
	protected virtual void ExecuteAppearEffect()
	{
		foreach (ParticleSystem particles in tileParticles)
		{
			if (particles != null)
			{
				particles.gameObject.SetActive(true);
			}
		}
		if (spriteRenderer != null)
		{
			StartCoroutine(FadeIn());
		}
	}

	protected virtual void DelayedExecuteAppearEffect()
	{
		StartCoroutine(WaitAndExecuteAppearEffect());
	}

	IEnumerator WaitAndExecuteAppearEffect()
	{
		Match3BoardRenderer boardRenderer = ownerTile != null ? ownerTile.boardRenderer as Match3BoardRenderer : null;
		while (boardRenderer != null && boardRenderer.HasToWaitToDoAppearEffect)
		{
			yield return null;
		}
		if (boardRenderer != null)
		{
			yield return new WaitForSeconds(Random.Range(0f, boardRenderer.maxTimeDelayedForTilesToAppear));
		}
		ExecuteAppearEffect();
	}

	IEnumerator FadeIn()
	{
		Color color = spriteRenderer.color;
		float time = 0f;
		while (time < appearTime)
		{
			color.a = Mathf.Clamp01(time / appearTime);
			spriteRenderer.color = color;
			yield return null;
			time += Time.deltaTime;
		}
		color.a = 1f;
		spriteRenderer.color = color;
	}
}
