/*
 * Flies an instantiated graphic along a curved path past each target piece, entering and leaving
 * at board positions taken from the travelCoords list. The final logic fires mid-flight, once a
 * per-graphic coroutine sees the graphic come near its piece. The graphicsFlyingCounter, lowered
 * only when a whole path ends, is what gates FinishAction.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Game;
using DG.Tweening;

[RequireComponent(typeof(BaseBehaviour))]
[RequireComponent(typeof(SelectTargetsBaseBehaviourActor))]

public class ThrowGraphicAndMoveByBaseBehaviour : AbstractBaseBehaviourActor
{
	public GameObject graphicPrefab;
	public List<TravelNodes> travelCoords;

	public AnimationCurve moveAnimCurve;

	public bool spawnTilesInSteps;
	public float moveSpeed = 10f;
	public float timeBetweenSteps = 0.3f;

	public BaseBehaviour.FinalLogic onFakeTileReachesLogic;

	public bool enableInputEarly;

	public string movementAudioEvent;

	List<AbstractBoardPiece> targetPieces;
	int graphicsFlyingCounter;
	int coordsCounter;

	public float distanceFromTileToDoLogic = 1.3f;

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

		graphicsFlyingCounter = 0;
		coordsCounter = 0;

		targetPieces = baseBehaviour.targetPieces;


		// With no targets or no travel coordinates nothing is thrown and early input is not
		// enabled; the action finishes one frame later.
		if (targetPieces.Count > 0 && travelCoords.Count > 0)
		{
			GameObject graphicObj = null;

			for (int i = 0; i < targetPieces.Count; i++)
			{
				graphicObj = SpawnGraphicPrefab();
				LaunchMovement(graphicObj, targetPieces[i], travelCoords[coordsCounter]);
				coordsCounter++;

				// Travel nodes are reused round-robin: three targets with two node sets use sets
				// 0, 1, 0.
				if (coordsCounter >= travelCoords.Count)
					coordsCounter = 0;

				if (spawnTilesInSteps)
				{
					yield return new WaitForSeconds(timeBetweenSteps);
				}
			}

			if (enableInputEarly)
				baseBehaviour.EnableInputEarly();
		}

		while (graphicsFlyingCounter > 0)
		{
			yield return null;
		}

		yield return null;
		FinishAction();
	}

	GameObject SpawnGraphicPrefab()
	{
		return GameObject.Instantiate(graphicPrefab);
	}

	void LaunchMovement(GameObject obj, AbstractBoardPiece targetPiece, TravelNodes travelNodes)
	{
		// Returning before the counter is raised keeps a skipped piece from stalling the wait in
		// LogicChain.
		if (obj == null || targetPiece == null)
			return;

		AudioEventsBroadcaster.SendAudioEvent(movementAudioEvent, MasterSoundManager.EventOption.PLAY);


		graphicsFlyingCounter++;

		List<Vector3> travelPoints = new List<Vector3>();

		Vector2 entryPos = travelNodes.GetEntryNodeBoardPosition();
		Vector2 exitPos = travelNodes.GetExitNodeBoardPosition();

		Vector3 entryWorldPos = new Vector3(entryPos.x, entryPos.y, targetPiece.transform.position.z);
		Vector3 exitWorldPos = new Vector3(exitPos.x, exitPos.y, targetPiece.transform.position.z);


		travelPoints.Add(entryWorldPos);
		// The target sits between entry and exit, and a Catmull-Rom path passes through its
		// control points, so the graphic crosses the piece itself.
		travelPoints.Add(targetPiece.transform.position);
		travelPoints.Add(exitWorldPos);

		obj.transform.position = entryWorldPos;
			
		// Since the tween is not speed-based, moveSpeed is the duration of the whole path in
		// seconds.
		obj.transform.DOPath(travelPoints.ToArray(), moveSpeed, PathType.CatmullRom, PathMode.Full3D, 10)
			.SetEase(moveAnimCurve)
			.SetSpeedBased(false)
			.OnComplete(() =>
			{
				graphicsFlyingCounter--;
				Destroy(obj);
			});

		RaiseThrowFakeTile(targetPiece);

		StartCoroutine(DoLogicWhenTileIsInRange(obj, targetPiece));
	}

	IEnumerator DoLogicWhenTileIsInRange(GameObject travellingObj, AbstractBoardPiece targetPiece)
	{
		yield return null;

		// The distance is checked once per frame, and the logic runs as soon as the graphic is
		// within distanceFromTileToDoLogic (1.3 by default) of the piece; it receives the
		// graphic's transform.
		while (Vector3.Distance(travellingObj.transform.position, targetPiece.transform.position) > distanceFromTileToDoLogic)
			yield return null;

		baseBehaviour.FinalLogicChooser(onFakeTileReachesLogic, targetPiece, travellingObj.transform);
	}
}
