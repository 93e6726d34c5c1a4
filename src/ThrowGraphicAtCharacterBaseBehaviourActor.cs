/*
 * Throws graphics from an origin at the target characters chosen on the BaseBehaviour, at most
 * maxThrows per action, and reports each arrival. currentTargetIndex survives between actions, so
 * successive actions rotate through the targets. A schedule keyed by turn can set offsetToTarget,
 * and any non-zero offset sends the shot beside the target. OnGraphicEndedMoving tells listeners
 * whether the shot was direct.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.WorldRepresentation;

using DG.Tweening;

[RequireComponent(typeof(BaseBehaviour))]

public class ThrowGraphicAtCharacterBaseBehaviourActor : AbstractBaseBehaviourActor
{
	public GameObject graphicPrefab;
	public int maxThrows = 1;

	[Header("Offset from the target position. Useful for missed shots")]
	public Vector3 offsetToTarget;

	public AnimationCurve animCurve;

	public bool spawnGraphicsInSteps;
	public float placingSpeed = 10f;
	public float timeBetweenSteps = 0.3f;

	public BaseBehaviour.FinalLogic onGraphicReachesLogic;

	public Transform originAnimTransform;

	List<Transform> targetTransforms;
	int graphicsTravelling;
	int currentTargetIndex;

	public static Action<GameObject, Transform, bool> OnGraphicEndedMoving;
	public string shotAudioEvent = string.Empty;


	[Serializable]
	public class Parameter
	{
		public float vector_x;
		public float vector_y;
		public float vector_z;
	}

	/// <summary>
	/// turns, actions and parameters are parallel lists read with the same index, so actions and
	/// parameters need at least as many entries as turns.
	/// </summary>
	public List<int> turns;
	public List<Actions> actions;
	public List<Parameter> parameters;

	public enum Actions
	{
		SetOffset = 0
	}


	protected override void Awake()
	{
		base.Awake();

		graphicsTravelling = 0;
		currentTargetIndex = 0;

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

	void UpdateOffset()
	{
		for (int i = 0; i < turns.Count; i++)
		{		
			// Every entry that matches the current turn applies in order, so a later one wins; the
			// offset then stays until another matching turn sets it.
			if (baseBehaviour.TurnCount == turns [i]) {
				switch (actions [i]) {
					case Actions.SetOffset:
						offsetToTarget = new Vector3 (parameters [i].vector_x, parameters [i].vector_y, parameters [i].vector_z);
						break;
				}
			}
		}
	}

	IEnumerator LogicChain()
	{
		if (waitForStableBoardToStart)
			while (!Match3Manager.Instance.logic.IsBoardStable)
				yield return null;

		UpdateOffset ();

		GameObject graphic = null;
		int indexOffset = 0;

		targetTransforms = baseBehaviour.targetCharacters;
		graphicsTravelling = 0;

		for (int i = 0; i < targetTransforms.Count; i++)
		{
			// i counts throws: maxThrows 0 throws nothing, while a negative value never matches,
			// so every target is thrown at.
			if (maxThrows == i)
				break;

			// if currentTargetIndex == 1 and targetTransforms.Count == 1 => indexOffset = 0;
			indexOffset = currentTargetIndex;

			// The target list can shrink between actions, so the saved index is wrapped: index 3
			// with two targets gives 1.
			if(indexOffset >= targetTransforms.Count)
				indexOffset = currentTargetIndex % targetTransforms.Count;

			graphic = SpawnGraphic();
			ThrowGraphic(graphic, targetTransforms[indexOffset]);
			
			// For example, three targets with maxThrows 2 hit targets 0 and 1, and the next action
			// starts with target 2 and then 0.
			currentTargetIndex++;
			if (currentTargetIndex >= targetTransforms.Count)
				currentTargetIndex = 0;

			if (spawnGraphicsInSteps)
			{
				yield return new WaitForSeconds(timeBetweenSteps);
			}
		}

		while (graphicsTravelling > 0)
		{
			yield return null;
		}

		yield return null;
		FinishAction();
	}

	GameObject SpawnGraphic()
	{
		GameObject obj = GameObject.Instantiate(graphicPrefab);
		obj.transform.SetParent(Match3Manager.Instance.fxPool);
		obj.transform.position = originAnimTransform.position;
		return obj;
	}

	void ThrowGraphic(GameObject graphic, Transform targetTransform)
	{
		graphicsTravelling++;

		AudioEventsBroadcaster.SendAudioEvent(shotAudioEvent, MasterSoundManager.EventOption.PLAY);

		graphic.transform.DOMove(GetTargetPosition(targetTransform, offsetToTarget != Vector3.zero), placingSpeed)
			.SetEase(animCurve)
			.SetSpeedBased(false)
			.OnComplete(() =>
			{
				graphicsTravelling--;

				// The helper is given the struck character's BaseBehaviour before
				// FinalLogicChooser runs, so the value is already in place during the final logic.
				ResetTagetUICountBaseBehaviourHelper helper = GetComponent<ResetTagetUICountBaseBehaviourHelper>();
				if (helper != null)
				{
					helper.targetBehaviour = targetTransform.GetComponentInChildren<BaseBehaviour>();
				}

				baseBehaviour.FinalLogicChooser(onGraphicReachesLogic);

				if (OnGraphicEndedMoving != null)
					OnGraphicEndedMoving(graphic, targetTransform, offsetToTarget == Vector3.zero);

				// If the graphic holds a ShotController, that controller handles the removal;
				// otherwise the graphic is destroyed at once.
				ShotController sc = graphic.GetComponentInChildren<ShotController>();
				if (sc != null)
					sc.Destroy();
				else 
					Destroy(graphic);
			});

		RaiseThrowGraphic(targetTransform);

	}

	Vector3 GetTargetPosition(Transform targetTransform,  bool missedShot)
	{
		if (!missedShot)
		{
			Debug.Log("TIRO DIRECTO");
			return GetDirectPosition(targetTransform);
		}
		else
		{
			Debug.Log("TIRO FALLADO");
			return GetOffsetedPosition(targetTransform);
		}
	}

	Vector3 GetDirectPosition(Transform targetTransform)
	{
		return targetTransform.position;
	}

	Vector3 GetOffsetedPosition(Transform targetTransform)
	{
		return targetTransform.position + offsetToTarget;
	}
}
