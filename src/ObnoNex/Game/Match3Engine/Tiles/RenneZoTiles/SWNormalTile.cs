/*
 * Normal tile that, during a swap animation, shows a travel particle that follows the tile model
 * and is destroyed when the animation ends; with no prefab set, it behaves like NormalTile.
 */
using UnityEngine;

namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
{
public class SWNormalTile : NormalTile
{
	
    public GameObject travelParticlePrefab;
    private GameObject travelParticle;
 	
	#region PUBLIC_METHODS
	override public void RaiseEventTileSwitchAnimBegan(AbstractTile neighborTile)
	{
		base.RaiseEventTileSwitchAnimBegan(neighborTile);
        if(travelParticlePrefab != null)
        {
            travelParticle = GameObject.Instantiate(travelParticlePrefab, tileModelTransform.position, tileModelTransform.rotation) as GameObject;
            // Parented to the tile model so the effect moves with the tile while it swaps.
            travelParticle.transform.SetParent(tileModelTransform);
        }
		
	}
    public override void RaiseEventTileSwitchAnimEnded(AbstractTile neighborTile)
	{
		base.RaiseEventTileSwitchAnimEnded(neighborTile);
        if(travelParticlePrefab != null)
        {
            Destroy(travelParticle);
        }
	}
	#endregion
}
}//end namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles
