using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SpawnerQueue : MonoBehaviour 
{
    private Match3BoardPiece boardPiece;
    private bool isSpawnQueueUpdating = false;
    public event Action<AbstractTile> OnEndTileProcessed;

    public LinkedList<AbstractTile> spawnQueue { get; set; }
    public AbstractTile lastSpawnedTile { private get; set; }
    public Vector3 spawnPoint { private get; set; }

    private void Awake()
    {
        this.spawnQueue = new LinkedList<AbstractTile>();
        this.boardPiece = this.GetComponent<Match3BoardPiece>();
    }

    public void InitProcess(float timeToDelaySpawn)
    {
        if (!isSpawnQueueUpdating)
        {
            StartCoroutine(ProcessSpawnQueue(timeToDelaySpawn));
        }
    }

    private IEnumerator ProcessSpawnQueue(float timeToDelaySpawn)
    {
        AbstractTile nextTile = null;
        yield return new WaitForSeconds(timeToDelaySpawn);
        isSpawnQueueUpdating = true;

        while (this.spawnQueue.Count > 0)
        {
            // Tiles are taken from the tail of the list, and EndTileQueue removes that same tail
            // node, so these two must keep using the same end.
            nextTile = this.spawnQueue.Last.Value;

            // A blocked piece, or a previous tile that has not yet crossed, releases nothing this
            // pass; the same tile is retried on the next frame.
            if (!boardPiece.IsBlocked)
            {
                // The first tile of a run goes out at once. Later tiles wait until the previous
                // one has reached this piece along its gravity direction.
                if (this.lastSpawnedTile == null || IsLastSpawnerCrossBoardpiece())
                {
                    // While the previous tile is still within halfVertTileDistance past the piece,
                    // the new tile is placed one tile behind it so the two fall spaced apart.
                    if (this.lastSpawnedTile != null && IsLastSpawnerAway())
                    {
                        SetNonFirstTile(nextTile);
                    }
                    else
                    {
                        SetFirstTile(nextTile);
                    }
                    EndTileQueue(nextTile);
                }
            }
            // Yielding every pass releases at most one tile per frame.
            yield return null;
        }
        // Clearing this makes the next run start with a first tile, and IsSpawningTile reports
        // false until then.
        this.lastSpawnedTile = null;
        isSpawnQueueUpdating = false;
    }

    private void SetFirstTile(AbstractTile nextTile)
    {
    }

    private void SetNonFirstTile(AbstractTile nextTile)
    {
        Vector3 tileLocalPos = Vector3.zero;

        nextTile.gameObject.SetActive(true);

        Debug.LogError("AQUI SE ESTA TOCANDO LA FALLING SPEED");
        // Speed is |last speed| - |initial speed|, clamped to [0, max]; for example, last 8,
        // initial 2 and max 10 give 6.
        nextTile.gravity.fallingSpeed = Mathf.Clamp(Mathf.Abs(this.lastSpawnedTile.gravity.fallingSpeed) - Mathf.Abs(Match3Manager.Instance.configuration.tileGravity_initialSpeed), 0, Match3Manager.Instance.configuration.tileGravity_maxSpeed);
        tileLocalPos = nextTile.transform.localPosition;
        // Only the gravity axis is replaced; the other coordinate keeps the tile's current value.
        tileLocalPos = GetStartPosition(tileLocalPos);
        nextTile.transform.localPosition = tileLocalPos;
    }

    private void EndTileQueue(AbstractTile nextTile)
    {
        //enable tile rendering behind the mask behavior
        nextTile.isBehindMaskSpawner = true;
        nextTile.PutBehindMask();
        //also disable the tile collider
        nextTile.DeactivateCollider();
        nextTile.gravity.justSpawned = true;
        //also set this tile on the tilemovement
        nextTile.IsMoving = true;
        nextTile.gravity.toSpawnToPiece = this.boardPiece;
        //set this as the last tile spawned
        this.lastSpawnedTile = nextTile;
        // The node is removed before the event fires, so handlers see the queue without this tile
        // and lastSpawnedTile already set to it.
        this.spawnQueue.RemoveLast();

        if (OnEndTileProcessed != null)
        {
            OnEndTileProcessed(this.lastSpawnedTile);
        }
    }

    /// <summary>
    /// check if the last tile spawned (the last one of the queue) cross this piece,
    /// for example : the last tile spawned was on a piece above this one, 
    /// the first tile spawned on this boardpiece can't leave justSpawned state until the last tile crosses the boardpiece
    /// </summary>
    /// <returns></returns>
    private bool IsLastSpawnerCrossBoardpiece()
    {
        // A gravity direction not listed below never counts as crossed, so the queue would wait on
        // it indefinitely.
        bool isCross = false;

        switch (this.boardPiece.gravityDirection)
        {
            case Match3BoardPiece.TileGravityDirection.Left:
                if (this.lastSpawnedTile.transform.localPosition.x <= this.boardPiece.LocalPosition.x)
                {
                    isCross = true;
                }
                break;

            case Match3BoardPiece.TileGravityDirection.Right:
                if (this.lastSpawnedTile.transform.localPosition.x >= this.boardPiece.LocalPosition.x)
                {
                    isCross = true;
                }
                break;

            case Match3BoardPiece.TileGravityDirection.Bottom:
                if (this.lastSpawnedTile.transform.localPosition.y <= this.boardPiece.LocalPosition.y)
                {
                    isCross = true;
                }
                break;

            case Match3BoardPiece.TileGravityDirection.Top:
                if (this.lastSpawnedTile.transform.localPosition.y >= this.boardPiece.LocalPosition.y)
                {
                    isCross = true;
                }
                break;
        }
        return isCross;
    }

    /// <summary>
    /// check if the last tile spawned in this spawner is away of this tile spawner
    /// return true : no tile will be spawned here until the last tile spawned moves away ( in case of coming down spawners, this should be true when the last tile spawned has passed one tile height distance
    /// </summary>
    /// <returns></returns>
    private bool IsLastSpawnerAway()
    {
        // Reaching the piece's position is enough to count as crossed, so "away" here means not
        // yet more than halfVertTileDistance beyond it.
        switch (this.boardPiece.gravityDirection)
        {
            case Match3BoardPiece.TileGravityDirection.Left:
                if (this.lastSpawnedTile.transform.localPosition.x >= this.boardPiece.LocalPosition.x - Match3BoardRenderer.halfVertTileDistance)
                {
                    return true;
                }
                break;

            case Match3BoardPiece.TileGravityDirection.Right:
                if (this.lastSpawnedTile.transform.localPosition.x <= this.boardPiece.LocalPosition.x + Match3BoardRenderer.halfVertTileDistance)
                {
                    return true;
                }
                break;

            case Match3BoardPiece.TileGravityDirection.Bottom:
                if (this.lastSpawnedTile.transform.localPosition.y >= this.boardPiece.LocalPosition.y - Match3BoardRenderer.halfVertTileDistance)
                {
                    return true;
                }
                break;

            case Match3BoardPiece.TileGravityDirection.Top:
                if (this.lastSpawnedTile.transform.localPosition.y <= this.boardPiece.LocalPosition.y + Match3BoardRenderer.halfVertTileDistance)
                {
                    return true;
                }
                break;
        }
        return false;
    }

    private Vector3 GetStartPosition(Vector3 tileLocalPos)
    {
        switch (this.boardPiece.gravityDirection)
        {
            case Match3BoardPiece.TileGravityDirection.Left:
            case Match3BoardPiece.TileGravityDirection.Right:
                // For example, a last tile at x 2.0 with vertTileDistance 1.5 and GravitySign 1
                // gives x 3.5.
                tileLocalPos.x = this.lastSpawnedTile.transform.localPosition.x + Match3BoardRenderer.vertTileDistance * this.boardPiece.GravitySign;
                break;

            case Match3BoardPiece.TileGravityDirection.Top:
            case Match3BoardPiece.TileGravityDirection.Bottom:
                tileLocalPos.y = this.lastSpawnedTile.transform.localPosition.y + Match3BoardRenderer.vertTileDistance * this.boardPiece.GravitySign;
                break;
        }
        return tileLocalPos;
    }

    /// <summary>
    /// check if there're tiles being spawned to this piece
    /// </summary>
    /// <returns></returns>
    public bool IsSpawningTile()
    {
        // True from the first release of a run until the queue has drained.
        if (this.lastSpawnedTile != null)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// check if this spawner has a queue
    /// </summary>
    /// <returns></returns>
    public bool IsQueueFull()
    {
        // True for any non-empty queue, not only a queue at some capacity.
        if (this.spawnQueue.Count > 0)
        {
            return true;
        }
        return false;
    }
}
