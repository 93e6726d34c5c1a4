using UnityEngine;

/// <summary>
/// A trigger that clears its row (Horizontal) or its column (Vertical) through its triggerEffect.
/// With dontLaunchEffect it goes without its effect (another effect already clears its line).
/// </summary>
public class DirectionalDestroyTile : TriggerTile
{
	[Space(5)]
	[Header("Directional properties")]
	public Direction direction = Direction.Horizontal;
	public bool dontLaunchEffect;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void TileDestroy(bool useEffect, bool usePoints = true, bool useSound = true, bool useBulkFxSound = true)
	{
		// The first destroy with the effect starts the ability; the effect ends it with
		// FinishDestruction, which takes the plain path.
		if (useDestroyEffect && useEffect && !dontLaunchEffect && triggerEffect != null)
		{
			isDestroying = true;
			TriggerTileAbility();
		}
		else
		{
			if (wasTappedFirst && theOtherTileSwitched != null)
			{
				CatchTypes(tileType, theOtherTileSwitched.tileType);
			}
			base.TileDestroy(false, usePoints, useSound, useBulkFxSound);
		}
	}

	public override void TriggerTileAbility()
	{
		base.TriggerTileAbility();

		Transform effect = Instantiate(triggerEffect).transform;
		DestroyEffect destroyEffect = effect.GetComponent<DestroyEffect>();
		useDestroyEffect = false;
		if (destroyEffect != null)
		{
			destroyEffect.InitAndLaunchEffect(this, direction);
		}
		else
		{
			FinishDestruction();
		}
	}
}
