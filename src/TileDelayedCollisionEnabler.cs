/*
 * Keeps a moving tile behind the mask until it has travelled 0.75 of the vertical tile spacing
 * from initialPosition. It then enables the tile's collider, puts the tile ahead of the mask and
 * removes itself.
 */
using UnityEngine;



public class TileDelayedCollisionEnabler : MonoBehaviour
{
	[System.NonSerialized]
	public AbstractTile tile;

	[System.NonSerialized]
	public Vector3 initialPosition;

	private float DISTANCE_UNTIL_ACTIVATE_COLLIDER = 0.75f;

	protected float sqrDistanceUntilEnable;

	void Start()
	{
		// This is squared to match sqrMagnitude. A spacing of 2 gives 4 × 0.5625 = 2.25, which is
		// 1.5 units.
		sqrDistanceUntilEnable = Match3BoardRenderer.sqrVertTileDistance * DISTANCE_UNTIL_ACTIVATE_COLLIDER * DISTANCE_UNTIL_ACTIVATE_COLLIDER;
	}

	void Update()
	{
		Vector3 sqrPos = tile.transform.localPosition;
		// Copying the initial z means only in-plane movement counts.
		sqrPos.z = initialPosition.z;
		if( (sqrPos - initialPosition).sqrMagnitude >= sqrDistanceUntilEnable ) {

			tile.ActivateCollider();
			tile.PutAheadOfMask();

			Destroy (this);
		}
		else {
			tile.PutBehindMask();
		}
	}

}
