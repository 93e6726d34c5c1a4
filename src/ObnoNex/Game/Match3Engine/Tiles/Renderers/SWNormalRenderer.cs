/*
 * Draws a normal tile whose appear effect is a spawned particle prefab plus a sprite fade-in. Init
 * binds the owner tile and initializes every effects controller on the same object. When the tile
 * has an appear effect, Init also hides the child meshes, and ExecuteAppearEffect shows them
 * again, so Init must run first.
 */
using ObnoNex.Game.Match3Engine.Tiles.Renderers;
using DG.Tweening;
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.Renderers
{
    public class SWNormalRenderer : TileSpriteRenderer
    {
        public GameObject appearParticlesPrefab;

        private GameObject appearParticles;
        private GameObject travelParticles;
        private MeshRenderer[] meshRenderers;
        
        public override void Init(params object[] initParameters)
		{
            // `as` leaves ownerTile null when the first argument is not an AbstractTile;
            // ExecuteAppearEffect then parents the particles to the sprite instead.
            ownerTile = initParameters[0] as AbstractTile;
            AbstractEffectsController[] comps = GetComponents<AbstractEffectsController>();
            foreach (AbstractEffectsController c in comps)
			{
                if (c != null)
                {
                    c.InitComponent(ownerTile, false, Direction.Horizontal);
                }
			}

            // Meshes are cached only here, so without an appear effect meshRenderers stays null
            // and both mesh toggles do nothing.
            if(hasAppearEffect)
            {
                meshRenderers = GetComponentsInChildren<MeshRenderer>();
                DeactivateMeshRenderers();
            }
        }

        protected override void ExecuteAppearEffect()
        {
            if (appearParticlesPrefab != null)
            {
                appearParticles = Object.Instantiate(appearParticlesPrefab, this.transform.position, this.transform.rotation);

                if (ownerTile != null)
                {
                    appearParticles.transform.SetParent(ownerTile.tileModelTransform);
                }
                else
                {
                    appearParticles.transform.SetParent(spriteRenderer.transform);
                }

                foreach (ParticleSystem ps in tileParticles)
                {
                    ps.gameObject.SetActive(true);
                }
                // The fade lasts seven eighths of appearTime, e.g. an appearTime of 0.4 s gives a
                // 0.35 s fade.
                spriteRenderer.DOFade(1, appearTime * 7f / 8f);
                // The particle instance is removed five seconds after spawning, whatever
                // appearTime is.
                Destroy(appearParticles, 5);
            }
            else
            {
                base.ExecuteAppearEffect();
                Debug.Log("Missing normal tile appear prefab, doing default entry effect");
            }

            // Runs after both branches, so meshes hidden in Init reappear even when the default
            // effect is used.
            ActivateMeshRenderers();


        }

        private void DeactivateMeshRenderers()
        {
            if (meshRenderers != null)
			{
                foreach (MeshRenderer meshRenderer in meshRenderers)
                {
                    meshRenderer.enabled = false;
                }
            }
        }

        private void ActivateMeshRenderers()
        {
            if (meshRenderers != null)
            {
                foreach (MeshRenderer meshRenderer in meshRenderers)
                {
                    meshRenderer.enabled = true;
                }
            }
        }
    }
}
