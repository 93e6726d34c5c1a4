using System;
using UnityEngine;

/// <summary>
/// Fits the game camera to the board: an orthographic size that shows every row and column, and the
/// camera centred on the board. The first configuration of confs that has a size overrides the
/// size and moves the board by its bottom and left distances.
/// </summary>
public class ResizeCamera : MonoBehaviour
{
	public static event Action OnAllCamerasResized;

	[Header("Board to fit")]
	public AspectRatiosConf[] confs;
	public int rows;
	public int columns;
	[Tooltip("Tiles of margin around the board.")]
	public float margin = 0.5f;
	public Camera[] cameras = new Camera[0];

	[NonSerialized]
	public Vector3 boardCenter;

	public void Resize()
	{
		Camera[] targets = cameras;
		if ((targets == null || targets.Length == 0) && Match3Manager.IsInstanceValid && Match3Manager.Instance.gameCamera != null)
		{
			targets = new Camera[] { Match3Manager.Instance.gameCamera };
		}

		float aspect = Screen.height > 0 ? (float)Screen.width / Screen.height : 1f;
		float halfHeight = (rows + margin * 2f) * Match3BoardRenderer.vertTileDistance * 0.5f;
		float halfWidth = (columns + margin * 2f) * Match3BoardRenderer.horizTileDistance * 0.5f;
		float size = Mathf.Max(halfHeight, halfWidth / Mathf.Max(aspect, 0.01f));
		Vector3 center = boardCenter;

		AspectRatiosConf conf = GetConf();
		if (conf != null)
		{
			size = conf.size;
			center.x -= conf.leftDistance;
			center.y -= conf.bottomDistance;
		}

		if (targets != null)
		{
			foreach (Camera camera in targets)
			{
				if (camera == null)
				{
					continue;
				}
				camera.orthographicSize = size;
				Vector3 position = camera.transform.position;
				camera.transform.position = new Vector3(center.x, center.y, position.z);
			}
		}

		if (OnAllCamerasResized != null)
		{
			OnAllCamerasResized();
		}
	}

	AspectRatiosConf GetConf()
	{
		if (confs == null)
		{
			return null;
		}
		int current = (int)CustomAspectRatio.GetCurrent();
		if (current < confs.Length && confs[current] != null && confs[current].size > 0f)
		{
			return confs[current];
		}
		foreach (AspectRatiosConf conf in confs)
		{
			if (conf != null && conf.size > 0f)
			{
				return conf;
			}
		}
		return null;
	}
}
