using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The action of a power-up that puts a destroy effect on the board. The effect is launched at
/// once and takes the player's input itself (the link-and-destroy effect, the random triggers
/// effect); with needsTargetTile it is launched on the tile the player taps. The power-up is used
/// when the effect finishes; a cancelled effect spends nothing, unless the tutorial makes the
/// player use it (hasToUseTutorial), then a new effect is launched.
/// </summary>
public class PowerUpEffect : AbstractPowerUpAction
{
	#region Events
	/// <summary>
	/// Raised each time the power-up has been used.
	/// </summary>
	public static event Action<PowerUpEffect> OnPUPUsed;
	#endregion

	#region Inspector Fields
	[Header("Power up effect")]
	public GameObject destroyEffectPrefab;
	public bool needsTargetTile;
	/// <summary>
	/// The angle the effect is launched with (a line effect's: 0 along the row, 90 along the column).
	/// </summary>
	public float effectAngle;
	/// <summary>
	/// The audio event the droid says the first time this power-up is used.
	/// </summary>
	public string firstTimeC3POAudio;
	[HideInInspector]
	public bool hasToUseTutorial;
	#endregion

	#region Fields
	DestroyEffect currentEffect;
	bool isActive;
	#endregion

	#region Unity Methods
	void OnDestroy()
	{
		Unsubscribe();
	}
	#endregion

	#region AbstractPowerUpAction
	public override void Activate()
	{
		isActive = true;
		wasDestroyEffectCanceled = false;
		DestroyEffect.OnDestroyEffectFinished += HandleOnDestroyEffectFinished;
		DestroyEffect.OnDestroyEffectCanceled += HandleOnDestroyEffectCanceled;
		WaitForTargetOrLaunch();
	}

	/// <summary>
	/// An effect still waiting for the player is cancelled and removed; one past its manual part
	/// ends by itself.
	/// </summary>
	public override void Deactivate()
	{
		isActive = false;
		Unsubscribe();
		if (currentEffect != null && !currentEffect.isManualPartFinished)
		{
			currentEffect.CancelDestroyEffect();
			Destroy(currentEffect.gameObject);
		}
		currentEffect = null;
	}
	#endregion

	#region Private Methods
	void WaitForTargetOrLaunch()
	{
		if (!needsTargetTile)
		{
			LaunchEffect(null);
		}
		else if (BradeVan.IsInstanceValid)
		{
			BradeVan.Instance.Tap += HandleOnTap;
		}
	}

	void Unsubscribe()
	{
		DestroyEffect.OnDestroyEffectFinished -= HandleOnDestroyEffectFinished;
		DestroyEffect.OnDestroyEffectCanceled -= HandleOnDestroyEffectCanceled;
		if (BradeVan.IsInstanceValid)
		{
			BradeVan.Instance.Tap -= HandleOnTap;
		}
	}

	void HandleOnTap(InputEventArgs args)
	{
		GameObject selection = args.gesture.Selection;
		AbstractTile tile = selection != null ? selection.GetComponentInParent<AbstractTile>() : null;
		if (tile == null || tile.isDestroying || !tile.isDestructible || tile.BoardPiece == null)
		{
			return;
		}
		BradeVan.Instance.Tap -= HandleOnTap;
		LaunchEffect(tile);
	}

	void LaunchEffect(AbstractTile target)
	{
		currentEffect = Instantiate(destroyEffectPrefab).GetComponent<DestroyEffect>();
		currentEffect.InitAndLaunchEffect(target, effectAngle);
		if (target != null)
		{
			// The tap on the tile was the player's part.
			currentEffect.EndDestroyEffectManualPart();
		}
		StartCoroutine(WaitForManualPart(currentEffect));
	}

	IEnumerator WaitForManualPart(DestroyEffect effect)
	{
		while (effect != null && effect == currentEffect && !effect.isManualPartFinished)
		{
			yield return null;
		}
		if (effect != null && effect == currentEffect)
		{
			ManualPartEnded();
		}
	}

	void HandleOnDestroyEffectFinished(DestroyEffect effect)
	{
		if (!isActive || effect != currentEffect)
		{
			return;
		}
		currentEffect = null;
		hasToUseTutorial = false;
		if (OnPUPUsed != null)
		{
			OnPUPUsed(this);
		}
		ActionComplete();
	}

	void HandleOnDestroyEffectCanceled(DestroyEffect effect)
	{
		if (!isActive || effect != currentEffect)
		{
			return;
		}
		currentEffect = null;
		if (hasToUseTutorial)
		{
			WaitForTargetOrLaunch();
			return;
		}
		wasDestroyEffectCanceled = true;
		ActionComplete();
	}
	#endregion
}
