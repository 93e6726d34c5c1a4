/*
 * Throws copies of a tile graphic, loaded from Resources, from an origin point to every target
 * piece chosen on the BaseBehaviour. DoAction starts LogicChain, which spawns and tweens one copy
 * per target, and each arrival runs the configured final logic on its piece. ThrowTile raises the
 * fakeTilesTravelling counter and each arrival lowers it; LogicChain waits for it to reach zero
 * before calling FinishAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Utils;
using DG.Tweening;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]

public class ThrowFakeTileAtBaseBehaviourActor : AbstractBaseBehaviourActor
{
	public string fakeTileRendererName;
	public GameObject trailFakeTilePrefab;
	public GameObject effectAfterSpawnPrefab;

	public AnimationCurve animCurve;

	public bool spawnTilesInSteps;
	public float placingSpeed = 10f;
	public float timeBetweenSteps = 0.3f;

	public BaseBehaviour.FinalLogic onFakeTileReachesLogic;

	public Transform originAnimTransform;

	public float timeToDestroyFakeTile;
	public string customLayerFakeTile;

	List<AbstractBoardPiece> targetPieces;
	int fakeTilesTravelling;

	GameObject fakeTileRendererGo;

	protected override void Awake()
	{
		base.Awake();

		fakeTileRendererGo = Resources.Load(fakeTileRendererName) as GameObject;

		if (originAnimTransform == null)
			originAnimTransform = transform;

	}

	void OnDestroy()
	{
		StopAllCoroutines();
	}

	public override void DoAction()
	{
		base.DoAction();

		StartCoroutine(LogicChain());
	}

	public override void FinishAction()
	{
		base.FinishAction();
	}

	IEnumerator LogicChain()
	{
		if (waitForStableBoardToStart)
			while (!Match3Manager.Instance.logic.IsBoardStable)
				yield return null;

		Debug.Log("<color=yellow>throwing fake tiles</color>");
		GameObject fakeTile = null;

		// With no targets the loop is skipped and the counter stays zero, so the action finishes
		// after a single frame.
		targetPieces = baseBehaviour.targetPieces;
		fakeTilesTravelling = 0;

		for (int i = 0; i < targetPieces.Count; i++)
		{
			fakeTile = SpawnFakeTile();
			ThrowTile(fakeTile, targetPieces[i]);
			// When stepping, the pause also follows the last throw, which adds timeBetweenSteps
			// before the wait for arrivals begins.
			if (spawnTilesInSteps)
			{
				yield return new WaitForSeconds(timeBetweenSteps);
			}
        }

		while (fakeTilesTravelling > 0)
		{
			yield return null;
		}

		yield return null;
		FinishAction();
	}

	GameObject SpawnFakeTile()
	{
		Vector3 middleScreenPos = Vector3.zero;
		Vector3 middlePos = Vector3.zero;

		// The origin is projected to screen space with the middle-ground camera and back into
		// world space with the orthographic camera, so the copy appears at the same on-screen
		// spot; it is then flattened to z = 0.
		middleScreenPos = SWGame.Instance.worldMiddleGroundCamera.WorldToScreenPoint(originAnimTransform.position);
		middlePos = SWGame.Instance.ortographicCamera.ScreenToWorldPoint(middleScreenPos);
		middlePos.z = 0f;

		return CopyTile(fakeTileRendererGo, middlePos);
	}

	GameObject CopyTile(GameObject _fakeTilePrefab, Vector3 _worldOriginPosition)
	{
		GameObject returnedGameObject = null;

		SpriteRenderer fakeTileSpriteRenderer = _fakeTilePrefab.GetComponent<SpriteRenderer>();

		if (fakeTileSpriteRenderer != null && fakeTileSpriteRenderer.sprite != null)
		{
			SpriteRenderer fakeTileRenderer = SpriteUtils.Instance.CopyTile(fakeTileSpriteRenderer.sprite, fakeTileRendererGo.transform, _worldOriginPosition);
			returnedGameObject = fakeTileRenderer.gameObject;
		}
		else
		{
			returnedGameObject = GameObject.Instantiate(fakeTileRendererGo);
			returnedGameObject.name = "Copy of " + fakeTileRendererGo.name;

			// Instantiate gives a root object, whose local scale equals its world scale, so
			// copying the template's lossyScale keeps its size.
			returnedGameObject.transform.localScale = fakeTileRendererGo.transform.lossyScale;
			returnedGameObject.transform.position = _worldOriginPosition;
			returnedGameObject.transform.rotation = fakeTileRendererGo.transform.rotation;
		}

		if (string.IsNullOrEmpty(customLayerFakeTile))
		{
			returnedGameObject.layer = fakeTileRendererGo.layer;
		}
		else
		{
			RenneZoUtils.Instance.ChangeLayerToChildren(returnedGameObject.transform, LayerMask.NameToLayer(customLayerFakeTile));
		}

		if (trailFakeTilePrefab != null)
		{
			GameObject trailFakeTile = GameObject.Instantiate(trailFakeTilePrefab);

			// The trail is parented at local zero so it follows the copy, and it gets the copy's
			// layer so the same camera draws it.
			trailFakeTile.transform.parent = returnedGameObject.transform;
			trailFakeTile.transform.localPosition = Vector3.zero;
			trailFakeTile.layer = returnedGameObject.layer;
		}

		return returnedGameObject;
	}

	void ThrowTile(GameObject fakeTile, AbstractBoardPiece targetPiece)
	{
		fakeTilesTravelling++;

		// Because SetSpeedBased(false) is set, placingSpeed is the tween duration in seconds, not
		// a speed: with the default 10, every throw lasts ten seconds whatever the distance.
		fakeTile.transform.DOMove(targetPiece.transform.position, placingSpeed)
			.SetEase(animCurve)
			.SetSpeedBased(false)
			.OnComplete(() =>
			{
				fakeTilesTravelling--;
				baseBehaviour.FinalLogicChooser(onFakeTileReachesLogic, targetPiece);

				if (effectAfterSpawnPrefab != null)
				{
					GameObject particleEffect = GameObject.Instantiate(effectAfterSpawnPrefab);
					particleEffect.transform.position = fakeTile.transform.position;
					Destroy(particleEffect, 2);
				}

				Destroy(fakeTile, timeToDestroyFakeTile);
			});

		RaiseThrowFakeTile(targetPiece);
	}
}
