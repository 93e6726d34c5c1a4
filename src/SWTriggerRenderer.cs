/*
 * Init takes the owning tile from the first init parameter and hands it to every effects
 * controller on this GameObject. ExecuteAppearEffect spawns particles on the tile model, or on the
 * sprite without a tile, enables the tile particles and fades the sprite in.
 */
using DG.Tweening;
using UnityEngine;

public class SWTriggerRenderer : TileSpriteRenderer
{
	public GameObject appearParticlesPrefab;
	private GameObject appearParticles;

	public override void Init(params object[] initParameters)
	{
		ownerTile = initParameters[0] as AbstractTile;

		AbstractEffectsController[] components = GetComponents<AbstractEffectsController>();

		foreach (var component in components)
		{
			if (component != null)
			{
				component.InitComponent(ownerTile);
			}
		}
	}

	protected override void ExecuteAppearEffect()
	{
		if (appearParticlesPrefab != null)
		{
			appearParticles = Instantiate(appearParticlesPrefab, transform.position, transform.rotation);
			if (ownerTile != null)
			{
				appearParticles.transform.SetParent(ownerTile.tileModelTransform);
			}
			else
			{
				appearParticles.transform.SetParent(spriteRenderer.transform);
			}

			foreach (ParticleSystem tileParticle in tileParticles)
			{
				tileParticle.gameObject.SetActive(true);
			}

			// With appearTime 0.8 the fade waits 0.1 and runs 0.7, ending at 0.8; the spawned
			// particles are destroyed after 5 seconds.
			spriteRenderer.DOFade(1, appearTime*7/8).SetDelay(appearTime/8);

			Destroy(appearParticles, 5);
		}
		else
		{
			Debug.LogError("Missing normal tile appear prefab, canceled entry effect");
		}

	}
}
