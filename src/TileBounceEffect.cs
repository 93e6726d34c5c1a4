/*
 * Plays a bounce on a tile's model when it lands. The model is pushed a short distance away from
 * the piece's gravity direction, then eased back to its rest position with DOTween.
 * fallBounceAnimEnabled blocks a new bounce while one is running. It is cleared along with
 * isBouncing when the return tween completes. OnTileBounced fires at the start of each bounce.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;
using ElmeNex.Core.Utils;





public class TileBounceEffect : MonoBehaviour
{
	private bool canBounce;

	bool fallBounceAnimEnabled = false;
	WaitForSeconds fallBounceWait;

	public static System.Action<TileBounceEffect> OnTileBounced;
    public bool isBouncing { get; set; }

    void Awake()
    {
        isBouncing = false;
    }
    

    public void CheckBounce(Match3BoardPiece startingBoardPiece, AbstractTile abstractTile)
	{
        if (!canBounce)
        {
            return;
        }

        canBounce = false;

        // Bounces only when the tile ended on a different piece from the one it started on.
        if (startingBoardPiece != abstractTile.BoardPiece && !fallBounceAnimEnabled)
        {
            CallBounceEffect(abstractTile);
        }
    }

	public void CallBounceEffect(AbstractTile match3Tile)
	{
        if (fallBounceAnimEnabled) {
            return;
        }

        isBouncing = true;

        Match3BoardPiece piece = match3Tile.BoardPiece as Match3BoardPiece;
        // The push goes against gravity. Bottom pushes up, Top down, Left right and Right left.
        switch (piece.gravityDirection)
		{
		case Match3BoardPiece.TileGravityDirection.Bottom:
			StartCoroutine(ApplyTileBounceEffect(Match3Manager.Instance.configuration.tileBounce_fallBounceStiffness, Match3Manager.Instance.configuration.tileBounce_fallBouncePower, Vector3.up, match3Tile));
			break;

		case Match3BoardPiece.TileGravityDirection.Top:
			StartCoroutine(ApplyTileBounceEffect(Match3Manager.Instance.configuration.tileBounce_fallBounceStiffness, Match3Manager.Instance.configuration.tileBounce_fallBouncePower, Vector3.down, match3Tile));
			break;

		case Match3BoardPiece.TileGravityDirection.Left:
			StartCoroutine(ApplyTileBounceEffect(Match3Manager.Instance.configuration.tileBounce_fallBounceStiffness, Match3Manager.Instance.configuration.tileBounce_fallBouncePower, Vector3.right, match3Tile));
			break;

		case Match3BoardPiece.TileGravityDirection.Right:
			StartCoroutine(ApplyTileBounceEffect(Match3Manager.Instance.configuration.tileBounce_fallBounceStiffness, Match3Manager.Instance.configuration.tileBounce_fallBouncePower, Vector3.left, match3Tile));
			break;
		}
	}

	public IEnumerator ApplyTileBounceEffect (float bounceStiffness, float bouncePower, Vector3 VectorUp, AbstractTile abstractTile, float firstBounceBackFactor = 0.4f)
	{
		if (fallBounceAnimEnabled) {
			yield break;
		}
		fallBounceAnimEnabled = true;

        if (OnTileBounced != null)
        {
            OnTileBounced(this);
        }

		//Move up the tile up
		abstractTile.tileModelTransform.localPosition = Vector3.zero;
		// The model is reset to zero first, so the offset is measured from rest.
		abstractTile.tileModelTransform.DOLocalMove (VectorUp * bouncePower, bounceStiffness).SetEase (Ease.OutExpo);

		if (null == fallBounceWait)
		{
			// Cached on first use, so later calls reuse the first delay whatever their arguments.
			// For example, stiffness 0.5 with factor 0.4 waits 0.2 seconds.
			fallBounceWait = new WaitForSeconds (bounceStiffness * firstBounceBackFactor);
		}
		yield return fallBounceWait;
		// The return lasts the full stiffness time with a bounce ease, and only its completion
		// frees the effect for another bounce.
		abstractTile.tileModelTransform.DOLocalMove (Vector3.zero, bounceStiffness).SetEase (Ease.OutBounce).OnComplete (delegate() {
            isBouncing = false;
			fallBounceAnimEnabled = false;
		});
	}
}
