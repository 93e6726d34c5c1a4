using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the effects a trigger tile launches when it goes (triggerEffect). InitAndLaunchEffect
/// gets the owner tile; the effect destroys its tiles, calls OnEffectFinished and removes itself.
/// OnDestroyEffectFinished is raised when an effect that was not cancelled goes away.
/// </summary>
public abstract partial class DestroyEffect : MonoBehaviour
{
	#region Events
	public static event Action<DestroyEffect> OnDestroyEffectFinished;
	public static event Action<DestroyEffect> OnDestroyEffectCanceled;
	/// <summary>
	/// (tiles about to be destroyed, owner tile), raised by the effects that pick their tiles first.
	/// </summary>
	public static Action<List<AbstractTile>, AbstractTile> OnTileListDestroyedByEffect;
	#endregion

	#region Inspector Fields
	[Header("Destroy effect")]
	[Tooltip("Audio events the effect requests by index.")]
	public string[] sfxEvents = new string[0];
	public float vibrationTime = 0.3f;
	public float vibrationAmount = 0.05f;
	#endregion

	#region Fields
	[NonSerialized] public AbstractTile ownerTile;
	[NonSerialized] public int destroyColor;
	[NonSerialized] public bool isManualPartFinished;
	public Action<DestroyEffect> OnEffectFinished;
	public Action<AbstractTile> OnBeforeDestroyTile;
	public Action<AbstractTile> OnAfterDestroyTile;
	public Action<AbstractTile> OnBeforeHitTile;
	public Action<AbstractTile> OnAfterHitTile;

	protected List<GameObject> trails = new List<GameObject>();
	bool isCanceled;
	#endregion

	#region Unity Methods
	protected virtual void Awake()
	{
	}

	protected virtual void OnDestroy()
	{
		if (!isCanceled && OnDestroyEffectFinished != null)
		{
			OnDestroyEffectFinished(this);
		}
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Takes the owner tile (and its destroy colour) and puts the effect on it, under the effects
	/// pool. Subclasses launch their logic after calling this.
	/// </summary>
	public virtual void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		ownerTile = owner;
		destroyColor = owner.tileColor;
		TakeTriggerDestroyColor(owner);

		transform.position = owner.transform.position;
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.fxPool != null)
		{
			transform.SetParent(Match3Manager.Instance.fxPool, true);
		}
	}

	/// <summary>
	/// The effect stops: listeners hear it was cancelled, and it does not count as finished.
	/// </summary>
	public void CancelDestroyEffect()
	{
		if (isCanceled)
		{
			return;
		}
		isCanceled = true;
		if (OnDestroyEffectCanceled != null)
		{
			OnDestroyEffectCanceled(this);
		}
	}

	/// <summary>
	/// The part of the effect the player drives is over; the rest runs by itself.
	/// </summary>
	public void EndDestroyEffectManualPart()
	{
		isManualPartFinished = true;
	}
	#endregion

	#region Protected Methods
	/// <summary>
	/// Plays the audio event of that index.
	/// </summary>
	protected void RequestSFX(int index)
	{
		if (index >= 0 && index < sfxEvents.Length && !string.IsNullOrEmpty(sfxEvents[index]))
		{
			AudioEventsBroadcaster.SendAudioEvent(sfxEvents[index], MasterSoundManager.EventOption.PLAY);
		}
	}


	/// <summary>
	/// A trigger owner gives its own destroy colour (a colour bomb's is the colour it clears).
	/// </summary>
	partial void TakeTriggerDestroyColor(AbstractTile owner);

	/// <summary>
	/// A trail from the owner tile, kept in trails until it is destroyed.
	/// </summary>
	protected GameObject SpawnTrail(GameObject trailPrefab)
	{
		Vector3 origin = ownerTile != null ? ownerTile.transform.position : transform.position;
		GameObject trail = Instantiate(trailPrefab, origin, Quaternion.identity);
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.fxPool != null)
		{
			trail.transform.SetParent(Match3Manager.Instance.fxPool, true);
		}
		trails.Add(trail);
		return trail;
	}

	/// <summary>
	/// Moves the trail onto the target over the time, then destroys it.
	/// </summary>
	protected IEnumerator MoveTrailToAndDestroy(Transform trail, Transform target, float time)
	{
		Vector3 origin = trail.position;
		float elapsed = 0f;
		while (elapsed < time && trail != null)
		{
			if (target != null)
			{
				trail.position = Vector3.Lerp(origin, target.position, elapsed / time);
			}
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (trail != null)
		{
			if (target != null)
			{
				trail.position = target.position;
			}
			Destroy(trail.gameObject);
		}
	}

	/// <summary>
	/// Shakes the owner tile's model for vibrationTime.
	/// </summary>
	protected void VibrateTile()
	{
		if (ownerTile != null)
		{
			StartCoroutine(Vibrate(ownerTile.tileModelTransform));
		}
	}

	IEnumerator Vibrate(Transform model)
	{
		Vector3 origin = model.localPosition;
		float elapsed = 0f;
		while (elapsed < vibrationTime && model != null)
		{
			model.localPosition = origin + (Vector3)(UnityEngine.Random.insideUnitCircle * vibrationAmount);
			yield return null;
			elapsed += Time.deltaTime;
		}
		if (model != null)
		{
			model.localPosition = origin;
		}
	}
	#endregion
}
