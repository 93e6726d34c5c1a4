using UnityEngine;

/// <summary>
/// The drags come from BradeVan (the finger gestures hub).
/// </summary>
public partial class SWTileSwitchInput
{
	partial void SubscribeGestures()
	{
		if (BradeVan.Instance != null)
		{
			BradeVan.Instance.Drag += HandleOnDrag;
		}
	}

	partial void UnsubscribeGestures()
	{
		if (BradeVan.IsInstanceValid)
		{
			BradeVan.Instance.Drag -= HandleOnDrag;
		}
	}

	void HandleOnDrag(InputEventArgs args)
	{
		DragGesture drag = args.gesture as DragGesture;
		if (drag == null)
		{
			return;
		}

		switch (drag.Phase)
		{
			case ContinuousGesturePhase.Started:
				GameObject selection = drag.StartSelection;
				BeginDrag(selection != null ? selection.GetComponentInParent<AbstractTile>() : null);
				UpdateDrag(ToWorld(drag.StartPosition, drag.Position));
				break;
			case ContinuousGesturePhase.Updated:
				UpdateDrag(ToWorld(drag.StartPosition, drag.Position));
				break;
			default:
				UpdateDrag(ToWorld(drag.StartPosition, drag.Position));
				EndDrag();
				break;
		}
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
