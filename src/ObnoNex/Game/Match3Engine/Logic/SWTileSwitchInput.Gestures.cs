using UnityEngine;

/// <summary>
/// The drags come from BradeVan (the finger gestures hub): a finger put down on a tile drags it.
/// </summary>
public partial class SWTileSwitchInput
{
	Vector2 dragStartPosition;

	partial void SubscribeGestures()
	{
		BradeVan.Instance.FingerDown += HandleOnFingerDown;
		BradeVan.Instance.FingerMove += HandleOnFingerMove;
		BradeVan.Instance.FingerUp += HandleOnFingerUp;
	}

	partial void UnsubscribeGestures()
	{
		if (BradeVan.IsInstanceValid)
		{
			BradeVan.Instance.FingerDown -= HandleOnFingerDown;
			BradeVan.Instance.FingerMove -= HandleOnFingerMove;
			BradeVan.Instance.FingerUp -= HandleOnFingerUp;
		}
	}

	void HandleOnFingerDown(InputFingerEventArgs args)
	{
		GameObject selection = args.fingerEvent.Selection;
		dragStartPosition = args.fingerEvent.Position;
		BeginDrag(selection != null ? selection.GetComponentInParent<AbstractTile>() : null);
	}

	void HandleOnFingerMove(InputFingerEventArgs args)
	{
		UpdateDrag(ToWorld(dragStartPosition, args.fingerEvent.Position));
	}

	void HandleOnFingerUp(InputFingerEventArgs args)
	{
		EndDrag();
	}

	/// <summary>
	/// The drag from the start point to the point, in the world units of the game camera.
	/// </summary>
	static Vector2 ToWorld(Vector2 screenStart, Vector2 screenPosition)
	{
		Camera camera = Match3Manager.IsInstanceValid ? Match3Manager.Instance.gameCamera : null;
		if (camera == null)
		{
			return screenPosition - screenStart;
		}
		Vector3 start = camera.ScreenToWorldPoint(new Vector3(screenStart.x, screenStart.y, 0f));
		Vector3 end = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, 0f));
		return new Vector2(end.x - start.x, end.y - start.y);
	}
}
