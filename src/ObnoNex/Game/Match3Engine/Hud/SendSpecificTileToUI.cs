using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Sends copies of the destroyed tiles a goal counts to its place in the UI (this object: a goal
/// frame or a counter panel). While it is enabled (isCaptingTiles), each destroyed tile that matches
/// specificSenderData and was not excluded flies as a sprite copy (fakeTileSprite): it pops out,
/// travels to the UI and scales down, timed by animBulkDurations (the n-th tile destroyed in one
/// frame takes entry n, the tiles after the last entry take the last). OnSpecificTileLaunchedToUI
/// is raised when a copy leaves, OnSpecificTileReachedUI when it arrives.
/// </summary>
public class SendSpecificTileToUI : MonoBehaviour
{
	#region Events
	public static event Action<SendSpecificTileToUI, AbstractTile> OnSpecificTileLaunchedToUI;
	public static event Action<SendSpecificTileToUI, AbstractTile> OnSpecificTileReachedUI;
	#endregion

	#region Inspector Fields
	[Header("Tiles to send")]
	public SpecificSenderData specificSenderData = new SpecificSenderData();
	public Sprite fakeTileSprite;

	[Header("Animation")]
	public List<TravelToUISpeeds> animBulkDurations = new List<TravelToUISpeeds> { new TravelToUISpeeds() };
	public float popOutScale = 1.3f;
	#endregion

	#region Fields
	static readonly List<SendSpecificTileToUI> senders = new List<SendSpecificTileToUI>();
	static readonly List<AbstractTile> excludedTiles = new List<AbstractTile>();

	bool isCapting;
	int flying;
	int launchFrame = -1;
	int launchedInFrame;
	#endregion

	#region Properties
	public bool isCaptingTiles
	{
		get { return isCapting; }
	}

	public int fakeTilesFlying
	{
		get { return flying; }
	}
	#endregion

	#region Unity Methods
	void Awake()
	{
		senders.Add(this);
	}

	void OnDestroy()
	{
		senders.Remove(this);
		Disable();
	}
	#endregion

	#region Public Methods
	public void Enable()
	{
		if (isCapting)
		{
			return;
		}
		isCapting = true;
		Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
	}

	public void Disable()
	{
		isCapting = false;
		Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
	}

	/// <summary>
	/// The tile goes somewhere else when it is destroyed: no sender takes it.
	/// </summary>
	public static void AddTileToExcludeListSendToUI(AbstractTile tile)
	{
		excludedTiles.RemoveAll(excluded => excluded == null);
		if (!excludedTiles.Contains(tile))
		{
			excludedTiles.Add(tile);
		}
	}

	/// <summary>
	/// Stops every sender that sends the tiles of that goal.
	/// </summary>
	public static void ShutDownSpecificTileSenderToUI(DestroyTilesPair tilePair)
	{
		foreach (SendSpecificTileToUI sender in senders.ToArray())
		{
			SpecificSenderData data = sender.specificSenderData;
			if (data.isByColor == tilePair.isByColor && (tilePair.isByColor ? data.specificColor == tilePair.tileColor : data.tileType == tilePair.tileType))
			{
				sender.Disable();
			}
		}
	}
	#endregion

	#region Private Methods
	void HandleOnAnyTileDestroyed(AbstractTile tile)
	{
		if (!isCapting || tile == null || excludedTiles.Contains(tile) || !IsWanted(tile))
		{
			return;
		}
		Launch(tile);
	}

	bool IsWanted(AbstractTile tile)
	{
		SpecificSenderData data = specificSenderData;
		if (data.isByColor)
		{
			return tile.canHaveColor && tile.tileColor == data.specificColor && (!data.ifByColorOnlyNormals || tile.tileType == TileType.Normal);
		}
		return tile.tileType == data.tileType;
	}

	void Launch(AbstractTile tile)
	{
		if (launchFrame != Time.frameCount)
		{
			launchFrame = Time.frameCount;
			launchedInFrame = 0;
		}
		TravelToUISpeeds speeds = animBulkDurations.Count > 0 ? animBulkDurations[Mathf.Min(launchedInFrame, animBulkDurations.Count - 1)] : new TravelToUISpeeds();
		launchedInFrame++;

		GameObject fakeTile = new GameObject("FakeTile " + tile.name);
		fakeTile.layer = tile.gameObject.layer;
		fakeTile.AddComponent<SpriteRenderer>().sprite = fakeTileSprite;
		if (Match3Manager.IsInstanceValid && Match3Manager.Instance.fxPool != null)
		{
			fakeTile.transform.SetParent(Match3Manager.Instance.fxPool, false);
		}
		fakeTile.transform.position = tile.transform.position;

		flying++;
		if (OnSpecificTileLaunchedToUI != null)
		{
			OnSpecificTileLaunchedToUI(this, tile);
		}

		Transform fake = fakeTile.transform;
		Sequence flight = DOTween.Sequence();
		flight.Append(fake.DOScale(fake.localScale * popOutScale, speeds.popOutAnimSpeed));
		flight.Append(fake.DOMove(GetDestination(fake.position.z), speeds.travelToUiAnimSpeed));
		flight.Append(fake.DOScale(Vector3.zero, speeds.scaleAnimSpeed));
		flight.OnComplete(() => Arrive(fakeTile, tile));
	}

	void Arrive(GameObject fakeTile, AbstractTile tile)
	{
		Destroy(fakeTile);
		flying--;
		if (OnSpecificTileReachedUI != null)
		{
			OnSpecificTileReachedUI(this, tile);
		}
	}

	/// <summary>
	/// This object's place on screen, seen by the board's camera (the UI and the board are drawn
	/// by different cameras), at the depth z of the flying copies.
	/// </summary>
	Vector3 GetDestination(float z)
	{
		Canvas canvas = GetComponentInParent<Canvas>();
		Camera uiCamera = canvas != null ? canvas.worldCamera : null;
		Camera gameCamera = Match3Manager.IsInstanceValid ? Match3Manager.Instance.gameCamera : null;
		Vector3 destination = transform.position;
		if (uiCamera != null && gameCamera != null)
		{
			Vector3 screen = uiCamera.WorldToScreenPoint(transform.position);
			destination = gameCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, gameCamera.nearClipPlane));
		}
		destination.z = z;
		return destination;
	}
	#endregion
}
