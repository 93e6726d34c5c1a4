/*
 * Runs a saw sweep across one board row and destroys the tiles it passes through.
 * InitAndLaunchEffect places the saw at the owner tile's height, tilts it by the caller's angle
 * and moves it under the FX pool. Launch then starts a timer. A child BoxCollider's
 * TilesTriggerListener reports each tile entering the saw to OnTileEnteredDirectionalTrigger,
 * which filters and destroys it. After animDuration seconds, OnEffectFinished runs and the object
 * destroys itself. Awake must run before InitAndLaunchEffect, because it wires the listener
 * callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ElmeNex.Core.Utils;

public class DirectionalSawDestroy : SWDestroyEffect {
	public Transform triggerTransform;
	public GameObject sawObject;
	public TilesTriggerListener triggerListener{ get; set;}
	public BoxCollider effectCollider { get; set; }
	private List<AbstractTile> tilesToDestroy;
    public float animDuration = 3f;
    private Match3BoardPiece ownerBoardPiece;

    private void Reset()
    {
        // Assumes a BoxCollider exists among the children; that object holds both the collider and
        // the listener read in Awake.
        triggerTransform = GetComponentInChildren<BoxCollider>().transform;
    }

    protected override void Awake()
    {
        base.Awake();
        // Calling Reset here makes triggerTransform the child collider's transform whatever the
        // serialized value was.
        Reset();
        effectCollider = triggerTransform.GetComponent<Collider>() as BoxCollider;
        triggerListener = triggerTransform.GetComponent<TilesTriggerListener>();

        tilesToDestroy = new List<AbstractTile>();
        // Tiles that enter the trigger are handled only through this callback, so it must be set
        // before the saw becomes active.
        triggerListener.OnTileEntered = OnTileEnteredDirectionalTrigger;
        OnEffectFinished = OnDirectionalDestroyEffectFinished;
    }

	protected override void OnDestroy(){
        base.OnDestroy();
		triggerListener.OnTileEntered = null;
		OnEffectFinished = null;

        StopAllCoroutines();
    }

    public override void InitAndLaunchEffect(AbstractTile owner, params object[] parameters)
    {
        ownerTile = owner;
        ownerBoardPiece = ownerTile.BoardPiece as Match3BoardPiece;
        destroyColor = ownerTile.tileColor;

        // The saw's x comes from the first-column piece of the middle row; with numRows 9, integer
        // division picks row 4.
        float sawPosition = Singleton<Match3Manager>.Instance.boardData[(int)Singleton<Match3Manager>.Instance.boardData.numRows / 2, 0].transform.position.x;
        transform.position = new Vector3(sawPosition, ownerTile.BoardPiece.transform.position.y, ownerTile.BoardPiece.transform.position.z);
        sawObject.SetActive(true);

        Vector3 newAngle = transform.eulerAngles;
        // parameters[0] must be a boxed float; the cast throws otherwise. It becomes the saw's x
        // rotation.
        newAngle.x = (float)parameters[0];
        transform.eulerAngles = newAngle;
        transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
        Launch();
    }
	
	private void OnTileEnteredDirectionalTrigger(AbstractTile tile){
		// A tile counts only if it is destructible, targetable, not already listed, inside the
		// camera and on the current board.
		if(tile.isDestructible && !tile.cantBeTarget && !tilesToDestroy.Contains(tile) 
		   && !tile.outOfCamera && tile.board == Singleton<Match3Manager>.Instance.boardData){
            if (tile.isTrigger)
            {
                ((TriggerTile)tile).destroyColor = destroyColor;
                // Trigger tiles take this effect's color, and directional tiles lined up with the
                // owner's column or row are told not to launch their own effect.
                PrepareOtherDirectionals(tile, true, ownerBoardPiece.BoardPosition.col);
                PrepareOtherDirectionals(tile, false, ownerBoardPiece.BoardPosition.row);
            }

            if (tile == ownerTile && ownerTile.useDestroyEffect)
            {
                tile.Destroy(true, true, true, true);
            }
            else
            {
                // Directional tiles flagged with dontLaunchEffect are finished directly instead of
                // being destroyed through Destroy.
                if(TileTypeAsset.isDirectional(tile) && ((DirectionalDestroyTile)tile).dontLaunchEffect){
                    ((DirectionalDestroyTile)tile).FinishDestruction();
                }else{
                    tile.Destroy(true, true, true, true);
                }
            }
		}
	}

    private void OnDirectionalDestroyEffectFinished(DestroyEffect sender)
    {
        Destroy(gameObject);
    }

    private void Launch()
    {
        // Flagging the owner keeps its own destruction from launching a second effect.
        if(TileTypeAsset.isDirectional(ownerTile)){
            ((DirectionalDestroyTile)ownerTile).dontLaunchEffect = true;
        }
        // The owner tile stops responding to gravity while the saw runs.
        ownerTile.gravity.AffectsGravity = false;
        gameObject.SetActive(true);
        StartCoroutine(StopEffect(animDuration));
    }

    IEnumerator StopEffect(float stopTime) {
        yield return new WaitForSeconds(stopTime);
        if (OnEffectFinished != null)
        {
            OnEffectFinished(this);
        }
    }

    private void PrepareOtherDirectionals(AbstractTile tile, bool isVertical, int rowOrCol)
    {
        // A vertical check flags type 4 tiles in the owner's column; otherwise type 3 tiles in the
        // owner's row are flagged.
        if (isVertical)
        {
            if (tile.tileType == 4)
            {
                if (tile.BoardPiece.BoardPosition.col == rowOrCol)
                {
                    ((DirectionalDestroyTile)tile).dontLaunchEffect = true;
                }
            }
        }
        else
        {
            if (tile.tileType == 3)
            {
                if (tile.BoardPiece.BoardPosition.row == rowOrCol)
                {
                    ((DirectionalDestroyTile)tile).dontLaunchEffect = true;
                }
            }
        }
    }
}
