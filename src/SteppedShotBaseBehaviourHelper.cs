/*
 * Fires a visible shot from a given position at a board piece for its own BaseBehaviour. The shot
 * is tweened to the piece. On arrival, a destructible tile there is destroyed, optionally after a
 * replacement tile is spawned. An impact effect with sound is then spawned and the shot is
 * removed.
 */
using UnityEngine;
using ElmeNex;
using ElmeNex.Core.Utils;
using DG.Tweening;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]
public class SteppedShotBaseBehaviourHelper:AbstractBaseBehaviourHelper
{
	public GameObject shotPrefab;
	public GameObject impactEffectPrefab;
	public float shotAnimSpeed=10;
	public AnimationCurve shotAnimCurve;
	public string shotAudioEvent;
	public string aimAudioEvent;
	public bool ReplaceInsteadOfDestroy;
	public DestroyTilesPair replaceTile;

	protected override void Awake ()
	{
		base.Awake ();
		BaseBehaviour.OnSteppedShotNeeded+=HandleOnSteppedShotNeeded;
	}

	void OnDestroy ()
	{
		BaseBehaviour.OnSteppedShotNeeded-=HandleOnSteppedShotNeeded;
		StopAllCoroutines();
	}

	#region EventHandlers

	void HandleOnSteppedShotNeeded (BaseBehaviour _baseBehaviour, AbstractBoardPiece piece, Vector3 originalPosition)
	{
		if( baseBehaviour != _baseBehaviour )
		{
			return;
		}
		SteppedShotLogic(piece,originalPosition);
	}
	#endregion

	#region Logic

	void SteppedShotLogic(AbstractBoardPiece piece, Vector3 originalPosition)
	{
		GameObject shot = SpawnShot(originalPosition);
		// SetSpeedBased makes shotAnimSpeed a speed in units per second rather than a duration:
		// with 10, a target 5 units away is reached in 0.5 seconds.
		shot.transform.DOMove( piece.transform.position, shotAnimSpeed , false).SetEase(shotAnimCurve).SetSpeedBased().OnComplete( delegate()
		{
				// The tile is checked when the shot lands, not when it is fired, so a tile that is
				// gone or no longer destructible is left alone.
				if( piece.Tile!=null && piece.Tile.isDestructible )
				{
					// The old tile is held before any replacement is spawned, so the destroy
					// renderer and destruction apply to it even if spawning changes piece.Tile.
					AbstractTile toDestroy = piece.Tile;
					if(ReplaceInsteadOfDestroy)
					{
						Singleton<Match3Manager>.Instance.ActiveBoard.boardRenderer.SpawnSpecificTileAt(piece.BoardPosition,replaceTile.tileType,replaceTile.tileColor);
					}
					toDestroy.tileGraphicController.SpawnDestroyRenderer();
					toDestroy.DestroyGameObject();
				}
				SpawnImpactEffect(piece.transform.position);
				GameObject.Destroy(shot);
		});
	}
	#endregion

	#region Auxiliar Methods

	GameObject SpawnShot(Vector3 originalPosition)
	{
		GameObject target = GameObject.Instantiate(shotPrefab) as GameObject;
		target.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		target.transform.position = originalPosition;
		AudioEventsBroadcaster.SendAudioEvent(aimAudioEvent,MasterSoundManager.EventOption.PLAY);
		return target;
	}

	void SpawnImpactEffect( Vector3 impactPosition )
	{
		GameObject target = GameObject.Instantiate(impactEffectPrefab) as GameObject;
		target.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
		target.transform.position = impactPosition;
		AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent,MasterSoundManager.EventOption.PLAY);
		// The impact effect removes itself after five seconds.
		GameObject.Destroy(target,5f);
	}


	#endregion
}
