/*
 * Fires a horizontal and a vertical line effect from the owner's board piece by spawning the
 * directionalEffect prefab twice. Before that, it moves the swapped partner's points onto the
 * owner. This object destroys itself as soon as both effects are launched.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class SWDestroyEffect_CrossDirectional : SWDestroyEffect
{
    public GameObject directionalEffect;

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;

        destroyColor = ownerTile.tileColor;
        transform.position = ownerTile.transform.position;

        // Points are moved, not copied: an owner with 50 and a partner with 30 end with 80 and 0.
        // theOtherTileSwitched must be set, and the owner must be a DirectionalDestroyTile.
        ownerTile.numPoints += ownerTile.theOtherTileSwitched.numPoints;
        ownerTile.theOtherTileSwitched.numPoints = 0;

        transform.SetParent(Match3Manager.Instance.fxPool);

        LogicChain();
    }

    void LogicChain()
    {

        // Each effect is launched while the owner's direction holds the matching value, with angle
        // 0 for horizontal and 90 for vertical. The owner is left set to Vertical afterwards.
        Vector3 position = Vector3.zero;
        (ownerTile as DirectionalDestroyTile).direction = Direction.Horizontal;
        position = ownerTile.BoardPiece.transform.position;
        SpawnInitAndLaunchDirectionalEffect(position, 0);

        (ownerTile as DirectionalDestroyTile).direction = Direction.Vertical;
        position = ownerTile.BoardPiece.transform.position;
        SpawnInitAndLaunchDirectionalEffect(position, 90);

        Destroy(gameObject);
    }

    void SpawnInitAndLaunchDirectionalEffect(Vector3 position, float effectAngle)
    {
        GameObject directionalEffectInstance = null;
        DestroyEffect destroyEffect = null;
        directionalEffectInstance = Instantiate(directionalEffect);
        destroyEffect = directionalEffectInstance.GetComponent<DestroyEffect>();
        destroyEffect.InitAndLaunchEffect(ownerTile, effectAngle);
        // The position is applied only after InitAndLaunchEffect returns.
        directionalEffectInstance.transform.position = position;
    }
}
