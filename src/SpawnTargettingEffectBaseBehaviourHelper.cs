/*
 * Places a copy of the targeting effect prefab on every selected piece that holds a tile. Each
 * copy is parented to the tile's transform, so it follows the tile.
 */
using UnityEngine;
using System.Collections.Generic;
using ElmeNex;

[RequireComponent(typeof(BaseBehaviour))]
public class SpawnTargettingEffectBaseBehaviourHelper:AbstractBaseBehaviourHelper
{
	public GameObject targettingEffectPrefab;

	protected override void Awake ()
	{
		base.Awake ();
		// The handler has no owner check, so it reacts to target selections raised by any
		// SelectTargetsBaseBehaviourActor.
		SelectTargetsBaseBehaviourActor.OnTargetsSelected+=HandleOnTargetsSelected;
	}


	void OnDestroy ()
	{
		SelectTargetsBaseBehaviourActor.OnTargetsSelected-=HandleOnTargetsSelected;
	}

	void HandleOnTargetsSelected (List<AbstractBoardPiece> targets)
	{
		foreach( AbstractBoardPiece piece in targets  )
		{
			if( piece.Tile!=null )
			{
				SpawntargettingEffect(piece.Tile.transform);
			}
		}
	}

	void SpawntargettingEffect(Transform targetTransform)
	{
		GameObject target = GameObject.Instantiate(targettingEffectPrefab) as GameObject;
		target.transform.SetParent(targetTransform);
		target.transform.position = targetTransform.position;
	}
}
