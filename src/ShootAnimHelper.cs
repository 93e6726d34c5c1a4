/*
 * Spawns a targeting effect on a piece and a projectile that flies toward it with DOTween, playing
 * audio events at target, shot and impact. The target effect is kept in a field, so a shot's
 * completion destroys the effect from the most recent DoTargetAnim.
 */
using System;
using System.Linq;
using DG.Tweening;
using ElmeNex.Core.Utils;
using UnityEngine;

using Object = UnityEngine.Object;

[Serializable]
public class ShootAnimHelper : AnimHelper {

	// Controled from editor
	public GameObject shotPrefab;
	public AnimationCurve shotAnimCurve;
	public GameObject targetEffectPrefab;
	public GameObject impactEffectPrefab;
	GameObject targetEffect;


	public float shotAnimSpeed = 10.0f;
	public Vector3 shotPosOffset = Vector3.zero;
	public float shotDirectionScale = 1;
    
	public string shotAudioEvent = string.Empty;
	public string targetAudioEvent = string.Empty;
	public string impactAudioEvent = String.Empty;

	public void DoTargetAnim(Vector3 piecePos, Action OnFinish)
	{
		targetEffect = Spawn(targetEffectPrefab, piecePos);

		if (targetEffect != null)
		{
			AudioEventsBroadcaster.SendAudioEvent(targetAudioEvent, MasterSoundManager.EventOption.PLAY);
		}

		// Finishes at once; the target effect stays until a shot completes.
		OnFinish?.Invoke();

	}

	public void DoShootAnim(Vector3 shotStartPos, Vector3 piecePos, Action OnFinish)
	{
		var shot = Spawn(shotPrefab, shotStartPos);

		// With no shot prefab, OnFinish is never called.
		if (shot != null)
		{
			AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY);

			var destPos = piecePos + shotPosOffset;

			// shotDirectionScale stretches the flight along the start-to-target line. Start
			// (0,0,0), target (4,0,0) and scale 2 give distance (-4,0,0), animDistance (-8,0,0)
			// and destination (8,0,0); scale 1 ends on the target.
			var distance = shotStartPos - destPos;
			var animDistance = Vector3.Scale(distance, Vector3.one * shotDirectionScale);
			destPos = shotStartPos - animDistance;
			// SetSpeedBased makes shotAnimSpeed a speed in units per second rather than a
			// duration.
			shot.transform
			    .DOMove(destPos, shotAnimSpeed, false)
			    .SetEase(shotAnimCurve)
			    .SetSpeedBased()
			    .OnComplete(() => {
				    SpawnImpactEffect(destPos);
				    Object.Destroy(shot);
				    if (targetEffect != null)
				    {
					    Object.Destroy(targetEffect);
				    }
				    OnFinish?.Invoke();
			    });
		}
	}

	GameObject Spawn(GameObject prefab, Vector3 originalPosition)
	{
		// Returns null for a missing prefab; instances go under the shared FX pool.
		if (prefab != null)
		{
			var obj = Object.Instantiate(prefab);
			obj.transform.SetParent(Match3Manager.Instance.fxPool);
			obj.transform.position = originalPosition;
			return obj;
		}
		return null;
	}

	void SpawnImpactEffect(Vector3 impactPosition)
	{
		// The impact audio plays only when an impact prefab is set, and the effect is destroyed
		// after 5 seconds.
		if (impactEffectPrefab != null)
		{
			var obj = Object.Instantiate(impactEffectPrefab);
			obj.transform.SetParent(Match3Manager.Instance.fxPool);
			obj.transform.position = impactPosition;
			AudioEventsBroadcaster.SendAudioEvent(impactAudioEvent, MasterSoundManager.EventOption.PLAY);
			Object.Destroy(obj, 5.0f);
		}
	}
}
