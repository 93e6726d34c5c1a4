/*
 * Sweeps a trigger three tiles wide from the owner tile, first horizontally and then vertically,
 * collecting the tiles that enter it and destroying them at the end of each sweep. In each sweep,
 * ScaleCollider grows the trigger's depth every frame until StopEffect, started alongside it,
 * stops the particles and sets stopColliderScale. That happens after the particle duration, less
 * durationOffset for the vertical pass. Falling is locked around the owner's piece for both
 * sweeps. Vertical tiles in the owner's three columns and horizontal tiles in its three rows are
 * flagged dontLaunchEffect, so they are finished rather than destroyed. The finished callback at
 * the end of the vertical sweep destroys this effect's GameObject.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CrossTripleDirectionalDestroyEffect : DestroyEffect
{
	#region Inspector Variables

	public Transform triggerTransform;

	public Transform particlesTransform;

	public float durationOffset;

	public float scaleSpeed = 15.5f;

	#endregion

	#region Public Properties

	public BoxCollider effectCollider { get; set; }

	public TilesTriggerListener triggerListener { get; set; }

	#endregion

    #region Private Variables

    private List<AbstractTile> tilesToDestroy;

	private bool stopColliderScale;

	private float stopTime;
	
	private ParticleSystem[] particleSystems;

    #endregion

    #region Unity Callbacks

	/// <summary>
	/// Also called from Awake, so triggerTransform is always the first BoxCollider found on this
	/// object or its children, whatever the inspector holds.
	/// </summary>
	void Reset()
	{
		triggerTransform = GetComponentInChildren<BoxCollider>().transform;
	}

	protected override void Awake()
	{
		base.Awake();

		Reset();

		//Init collider related variables.
		effectCollider = triggerTransform.GetComponent<Collider>() as BoxCollider;
		triggerListener = triggerTransform.GetComponent<TilesTriggerListener>();

		// The first child particle system's duration sets how long the horizontal sweep grows.
		stopTime = GetComponentInChildren<ParticleSystem>().duration;

		particleSystems = GetComponentsInChildren<ParticleSystem>();

		tilesToDestroy = new List<AbstractTile>();

		triggerListener.OnTileEntered = OnTileEnteredTrigger;

		OnEffectFinished = OnCrossTripleDirectionalDestroyEffectFinished;
	}

    protected override void OnDestroy()
    {
        base.OnDestroy();

        OnEffectFinished = null;

        StopAllCoroutines();
    }

    #endregion

    #region DestroyEffect Override

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
	{
		ownerTile = owner;
		destroyColor = ownerTile.tileColor;

		transform.position = ownerTile.transform.position;
		transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

		Launch();
	}

    #endregion

    #region LogicChain

    private void OnTileEnteredTrigger(AbstractTile tile)
	{
		//This checks if the tile can be destroyed with this hit, but it does not destroy it so things can happen before.
		bool result = tile.BreakGem(false);
		
		// BreakGem(false) only tests the hit; tiles already listed, out of camera, or on another
		// board are ignored.
		if (result && !tilesToDestroy.Contains(tile) && !tile.outOfCamera &&
			tile.board == Singleton<Match3Manager>.Instance.boardData)
		{
			tilesToDestroy.Add(tile);

			if (tile.isTrigger)
			{
				(tile as TriggerTile).destroyColor = destroyColor;
			}

			//middle pieces
			PrepareOtheDirectionals(tile, true, ownerTile.BoardPiece.BoardPosition.col);//crossed vertical row, cross all the row horizontal, if the tile is a directional skip effect
			// Together with the owner's own column, these cover a band three columns wide; the row
			// calls below do the same for rows.
			PrepareOtheDirectionals(tile, true, ownerTile.BoardPiece.BoardPosition.col - 1);
			PrepareOtheDirectionals(tile, true, ownerTile.BoardPiece.BoardPosition.col + 1);

			PrepareOtheDirectionals(tile, false, ownerTile.BoardPiece.BoardPosition.row);//crossed horizontal row, cross all the vertical column, if the tile is a directional skip effect
			PrepareOtheDirectionals(tile, false, ownerTile.BoardPiece.BoardPosition.row - 1);
			PrepareOtheDirectionals(tile, false, ownerTile.BoardPiece.BoardPosition.row + 1);
		}
	}

	private void OnCrossTripleDirectionalDestroyEffectFinished(DestroyEffect sender)
	{
		Destroy(gameObject);
	}

    private void Launch()
	{
		StartCoroutine(LogicChain());
	}

	IEnumerator LogicChain()
	{
		// Falling is disabled on the owner's piece and every neighbor for both sweeps, and
		// re-enabled only after the vertical one.
		LockPiecesAroundEffect();

		yield return StartCoroutine(HorizontalEffectExecute());

		yield return StartCoroutine(VerticalEffectExecute());

		UnlockPiecesAroundEffect();
	}

	#region Sub-LogicChain

	private void PrepareOtheDirectionals(AbstractTile tile, bool isVertical, int rowOrCol)
	{
		if (isVertical)
		{
			if (tile.tileType == (int)SpecialTileType.Vertical)
				if (tile.BoardPiece.BoardPosition.col == rowOrCol)
					(tile as DirectionalDestroyTile).dontLaunchEffect = true;
		}
		else
		{
			if (tile.tileType == (int)SpecialTileType.Horizontal)
				if (tile.BoardPiece.BoardPosition.row == rowOrCol)
					(tile as DirectionalDestroyTile).dontLaunchEffect = true;
		}
	}

	#region Fall Lock/Unlock

	private void LockPiecesAroundEffect()
	{
		(ownerTile.BoardPiece as Match3BoardPiece).AllowTileFalling = false;
		foreach(Match3BoardPiece neighbor in (ownerTile.BoardPiece as Match3BoardPiece).neighbors)
		{
			if (neighbor != null)
			{
				neighbor.AllowTileFalling = false;
			}
		}
	}

	private void UnlockPiecesAroundEffect()
	{
		(ownerTile.BoardPiece as Match3BoardPiece).AllowTileFalling = true;

		foreach(Match3BoardPiece neighbor in (ownerTile.BoardPiece as Match3BoardPiece).neighbors)
		{
			if (neighbor != null)
			{
				neighbor.AllowTileFalling = true;
			}
		}
	}

    #endregion

    private IEnumerator HorizontalEffectExecute()
	{
		// A y of three tile heights gives the trigger a three-tile width; z starts at 1 and is
		// grown by ScaleCollider.
		triggerTransform.localScale = new Vector3(1f, 3f * Match3BoardRenderer.vertTileDistance, 1f);

		RequestSFX(0);

		//looks horizontal
		StartCoroutine(StopEffect(stopTime));//Stop the animation at the required time to avoid affectig more tiles.

		yield return StartCoroutine(ScaleCollider());

		RequestSFX(1);

		DestroyAffectedTiles();
	}

	private IEnumerator VerticalEffectExecute()
	{
		// The first sweep left the flag true; without this reset, the second ScaleCollider would
		// exit at once.
		stopColliderScale = false;

		//looks vertical
		particlesTransform.localEulerAngles = new Vector3(particlesTransform.localEulerAngles.x, particlesTransform.localEulerAngles.y, particlesTransform.localEulerAngles.z + 90f);
		foreach (ParticleSystem particleSystem in particleSystems)
			particleSystem.Play();

		triggerTransform.localScale = new Vector3(1f, 3f * Match3BoardRenderer.vertTileDistance, 1f);
		triggerTransform.localEulerAngles = new Vector3(triggerTransform.localEulerAngles.x + 90f, triggerTransform.localEulerAngles.y, triggerTransform.localEulerAngles.z);

		RequestSFX(0);

		// The vertical sweep stops durationOffset earlier: with stopTime 1.0 and durationOffset
		// 0.2, it grows for 0.8 seconds.
		StartCoroutine(StopEffect(stopTime - durationOffset));

		yield return StartCoroutine(ScaleCollider());

		RequestSFX(1);

		DestroyAffectedTiles();

		if (OnEffectFinished != null)
			OnEffectFinished(this);
	}

	private IEnumerator ScaleCollider()
	{
		while (!stopColliderScale)
		{
			// Depth grows by scaleSpeed per second: at 15.5 over 0.8 seconds it gains about 12.4,
			// reaching about 13.4.
			triggerTransform.localScale += Vector3.forward * scaleSpeed * Time.deltaTime;

			yield return null;
		}
	}

    #endregion

    private IEnumerator StopEffect(float stopTime)
	{
		yield return new WaitForSeconds(stopTime);

		foreach (ParticleSystem particleSystem in particleSystems)
			particleSystem.Stop();

		stopColliderScale = true;
	}

	private void DestroyAffectedTiles()
	{
		for (int i = 0; i < tilesToDestroy.Count; i++)
		{
			if (tilesToDestroy[i] != null)
			{
				var tile = tilesToDestroy[i];

				// Directionals flagged by PrepareOtheDirectionals get FinishDestruction instead of
				// Destroy.
				if (TileTypeAsset.isDirectional(tile) && (tile as DirectionalDestroyTile).dontLaunchEffect)
				{
					(tile as TriggerTile).FinishDestruction();
				}
				else
				{
					tile.Destroy(true, true, true, true);
				}
			}
			else
			{
				Debug.Log("The tile was destroyed before the directional could do it's job", Color.cyan, name);
			}
		}

		// Cleared so the vertical sweep collects its own tiles.
		tilesToDestroy.Clear();
	}

	#endregion
}
