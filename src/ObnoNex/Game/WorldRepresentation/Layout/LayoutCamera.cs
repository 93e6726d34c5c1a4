using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace ObnoNex.Game.WorldRepresentation.Layout
{
	/// <summary>
	/// Sits on the layout's foreground camera and frames one position per board of the level: when a
	/// board ends the layout asks it to glide to the next position, and OnCameraEndedMoving is raised
	/// once it is there (on the next frame when there is no further position, so that whoever
	/// asked has finished asking).
	/// </summary>
	public class LayoutCamera : MonoBehaviour
	{
		public static event Action OnCameraEndedMoving;

		[Header("Camera positions, one per board")]
		public Transform[] positions;

		[Header("Movement")]
		public float moveTime = 1.5f;
		public Ease moveEase = Ease.InOutSine;

		int currentPosition;
		Tween moveTween;
		Tween rotateTween;

		/// <summary>
		/// Places the camera at the first position for the layout's first board.
		/// </summary>
		public void Initialize(BaseLayout layout)
		{
			currentPosition = 0;
			if (positions != null && positions.Length > 0 && positions[0] != null)
			{
				transform.position = positions[0].position;
				transform.rotation = positions[0].rotation;
			}
		}

		public void MoveToNextPosition()
		{
			if (positions == null || currentPosition + 1 >= positions.Length || positions[currentPosition + 1] == null)
			{
				StartCoroutine(RaiseOnNextFrame());
				return;
			}

			currentPosition++;
			Transform target = positions[currentPosition];

			KillTweens();
			rotateTween = transform.DORotateQuaternion(target.rotation, moveTime).SetEase(moveEase);
			moveTween = transform.DOMove(target.position, moveTime).SetEase(moveEase).OnComplete(RaiseOnCameraEndedMoving);
		}

		void OnDestroy()
		{
			KillTweens();
		}

		void KillTweens()
		{
			if (moveTween != null)
				moveTween.Kill();
			if (rotateTween != null)
				rotateTween.Kill();
		}

		IEnumerator RaiseOnNextFrame()
		{
			yield return null;
			RaiseOnCameraEndedMoving();
		}

		void RaiseOnCameraEndedMoving()
		{
			moveTween = null;
			rotateTween = null;
			if (OnCameraEndedMoving != null)
				OnCameraEndedMoving();
		}
	}
}
