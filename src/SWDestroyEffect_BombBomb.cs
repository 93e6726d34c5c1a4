/*
 * Runs a larger bomb by spawning one bombEffect instance and handing its SWDestroyEffect_Bomb this
 * object's numNeighborLayersToExplode. The default of 2 gives a trigger scaled to four tile
 * distances. It launches that bomb for the same owner tile and then destroys this object at once.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class SWDestroyEffect_BombBomb : SWDestroyEffect
{
    public GameObject bombEffect;
    public int numNeighborLayersToExplode = 2;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        StopAllCoroutines();
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;

        destroyColor = ownerTile.tileColor;

        transform.SetParent(Match3Manager.Instance.fxPool);

        SpawnInitAndLaunchBombEffect(ownerTile.transform.position);

        Destroy(gameObject);
    }

    private void SpawnInitAndLaunchBombEffect(Vector3 position)
    {
        GameObject directionalEffectInstance = null;
        SWDestroyEffect_Bomb directionalEffect = null;
        directionalEffectInstance = Instantiate(bombEffect);
        directionalEffect = directionalEffectInstance.GetComponent<SWDestroyEffect_Bomb>();
        directionalEffect.numNeighborLayersToExplode = numNeighborLayersToExplode;
        directionalEffect.InitAndLaunchEffect(ownerTile);
        // Set after launching, so this position replaces the board-piece position the bomb gave
        // itself.
        directionalEffectInstance.transform.position = position;
    }
}
