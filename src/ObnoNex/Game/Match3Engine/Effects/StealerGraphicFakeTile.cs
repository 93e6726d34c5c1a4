using DG.Tweening;
using UnityEngine;

/// <summary>
/// The copy of a stolen tile: it flies at the given speed to the stealer and ends there.
/// </summary>
public class StealerGraphicFakeTile : AbstractGraphicFakeTile
{
	public void Initialize(Vector3 endPosition, float speed)
	{
		transform.DOMove(endPosition, speed).SetSpeedBased().OnComplete(EndFakeTile);
	}
}
