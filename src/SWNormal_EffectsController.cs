/*
 * Drives one tile's press, glow and scale feedback on a match-3 board. InitComponent stores the
 * owning tile and its model's starting scale, then hooks handlers to finger input, swap, new-move,
 * gem-break and scale-punch-block events; Desubscribe removes them on destroy and also as soon as
 * the glow is made permanent, so later events can no longer undo it. Pressing the tile scales it
 * up and fires GlowForward, and releasing it outside a swap scales it back and fires GlowBackward.
 * When a swap involving the tile starts, the controller finds the largest possible match for that
 * swap and makes every tile in it glow permanently and scale-punch; each newly glowing tile starts
 * a coroutine that cancels the glow if a tile of that match moves outside a switch. A new move
 * involving an unmatched tile registers a turn lock whose callback, NewMove, undoes the glow and
 * releases the lock.
 */
using System.Linq;
using DG.Tweening;
using System.Collections.Generic;
using Core.Performance.Scalability;
using ElmeNex.Core.Utils;
using System.Collections;
using ObnoNex.Game.Match3Engine.Tiles.Renderers;
using UnityEngine;
using ElmeNex.Core;

public class SWNormal_EffectsController : AbstractEffectsController
{
    /// <summary>
    /// Animator on this GameObject; when it is absent, every glow and fail trigger below is
    /// skipped.
    /// </summary>
    private Animator rendererAnimator;
    /// <summary>
    /// Set by DoGlow and cleared by UndoGlow; ActivateGlowPermanently only acts while this is
    /// false.
    /// </summary>
    private bool isGlowing;
    /// <summary>
    /// True from the start of a swap this tile initiated until a bad swap or NewMove clears it;
    /// while true, lifting the finger leaves the glow and scale alone.
    /// </summary>
    private bool isSwitching;
    /// <summary>
    /// Model scale captured in InitComponent; the finger-up tween returns to it.
    /// </summary>
    private Vector3 originalScale;
    /// <summary>
    /// The only scale tween this controller tracks; each new one kills the previous one with
    /// Kill(false), which stops it without jumping to its end value.
    /// </summary>
    private Tweener scaleTween;
	public float scaleMultiplier = 1.1f;
	public float scaleAnimDuration = 0.25f;
	/// <summary>
	/// Static, so it is shared by every instance and queried only by the first Awake that finds it
	/// NotSet; at Low or below, swap-match glows are skipped.
	/// </summary>
	public static QualityConfig.DeviceLevel deviceLevel = QualityConfig.DeviceLevel.NotSet;
	/// <summary>
	/// Set by the SWDestroyEffect event for this tile; nothing here clears it, so LaunchScalePunch
	/// stays disabled from then on.
	/// </summary>
	private bool isBlockingScalePunch;
    /// <summary>
    /// Only computed when an animator exists; such renderers get their animator re-enabled before
    /// GlowForward and FailSwitch.
    /// </summary>
    private bool isNormalRenderer;

    private void Awake()
    {
		if (deviceLevel == QualityConfig.DeviceLevel.NotSet)
		{
			deviceLevel = QualityConfig.GetDeviceLevel();
		}
        rendererAnimator = GetComponent<Animator>();
        if (rendererAnimator != null)
        {
            isNormalRenderer = GetComponent<SWNormalRenderer>() != null;
        }
        scaleTween = null;
        isBlockingScalePunch = false;
    }

    private void OnDestroy()
    {
        Desubscribe();
    }

    private void Desubscribe()
    {
        // The input singleton is only touched when it reports a valid instance, while the static
        // events are removed unconditionally. Removing a handler that isn't attached is a no-op,
        // so running this from both ActivateGlowPermanently and OnDestroy does no harm.
        if (BradeVan.IsInstanceValid)
        {
            BradeVan.Instance.FingerDown -= HandleOnFingerDown;
            BradeVan.Instance.FingerUp -= HandleOnFingerUp;
        }

        BoardAnimations.OnUserStartedTilesSwitch -= HandleOnUserStartedTilesSwitch;
        BoardAnimations.OnUserStartedTileSwitchToBlankPiece -= HandleOnUserStartedTileSwitchToBlankPiece;
        BoardAnimations.OnUserTilesSwitchBad -= HandlerOnUserTilesSwitchBad;

		Match3TurnDirector.OnNewMove -= HandleOnNewMove;
		AbstractTile.OnBreakGemEvent -= HandleOnBreakGemEvent;

		SWDestroyEffect.OnTileScalePunchDisable -= HandleOnBlockTileScalePunchNeeded;
    }

    /// <summary>
    /// Must run before any feedback works, since it sets ownerTile and subscribes the handlers;
    /// overrideDir and newDir are not used here.
    /// </summary>
    public override void InitComponent(AbstractTile _ownerTile, bool overrideDir = false, Direction newDir = Direction.Horizontal)
    {
        ownerTile = _ownerTile;
        originalScale = ownerTile.tileModelTransform.localScale;

        BradeVan.Instance.FingerDown += HandleOnFingerDown;
        BradeVan.Instance.FingerUp += HandleOnFingerUp;

        BoardAnimations.OnUserStartedTilesSwitch += HandleOnUserStartedTilesSwitch; ;
        BoardAnimations.OnUserStartedTileSwitchToBlankPiece += HandleOnUserStartedTileSwitchToBlankPiece; ;
        BoardAnimations.OnUserTilesSwitchBad += HandlerOnUserTilesSwitchBad;

        Match3TurnDirector.OnNewMove += HandleOnNewMove;
	    AbstractTile.OnBreakGemEvent += HandleOnBreakGemEvent;

		SWDestroyEffect.OnTileScalePunchDisable += HandleOnBlockTileScalePunchNeeded;
    }
	
	private void HandleOnFingerDown(InputFingerEventArgs obj)
	{
	    if (obj == null || obj.fingerEvent == null || obj.fingerEvent.Selection == null)
	    {
	        return;
	    }

	    // Presses are ignored while tile-switch input is disabled and when the pressed object
	    // isn't this tile.
	    if (!Singleton<Match3Manager>.Instance.tileSwitchInput.IsEnabled)
		{
			return;
		}

		if (obj.fingerEvent.Selection != ownerTile.gameObject)
		{
			return;
		}

		// Glow starts only from the idle or glow-backward state, so a press during an active glow
		// doesn't retrigger it. The scale target uses the current scale: 1.0 with the default 1.1
		// multiplier grows to 1.1 over 0.25 seconds.
		if (!isGlowing && rendererAnimator != null)
		{
			if (rendererAnimator.GetCurrentAnimatorStateInfo(0).IsName("IdleNotGlowing") ||
				rendererAnimator.GetCurrentAnimatorStateInfo(0).IsName("GlowBackward"))
			{
				scaleTween = ownerTile.tileModelTransform.DOScale(ownerTile.tileModelTransform.localScale * scaleMultiplier, scaleAnimDuration);
				DoGlow();
			}
		}
	}

    private void HandleOnFingerUp(InputFingerEventArgs obj)
    {
		// During a swap the glow is kept. The shrink back to originalScale only runs if a press
		// tween exists, but the glow is undone either way.
		if (isGlowing && !isSwitching)
		{
			if (scaleTween != null)
			{
				scaleTween.Kill(false);
				scaleTween = null;
				scaleTween = ownerTile.tileModelTransform.DOScale(originalScale, scaleAnimDuration);
			}
			UndoGlow();
        }

    }

    private void HandleOnUserStartedTilesSwitch(AbstractTile arg1, AbstractTile arg2)
    {
        // Only the initiating tile marks itself switching and stops its press tween.
        if (arg1 == ownerTile)
        {
            isSwitching = true;
			if (scaleTween != null)
			{
				scaleTween.Kill(false);
				scaleTween = null;
			}
		}

	    // Either swapped tile runs the match search from its own controller; every other
	    // controller receiving the event does nothing here.
	    if (arg1 != null && arg2 != null)
	    {
		    if (arg1 == ownerTile || arg2 == ownerTile)
		    {
				ActivateGlowsForTilesThatWillBeMatched(arg1, arg2);
			}
	    }
    }

    private void HandleOnUserStartedTileSwitchToBlankPiece(AbstractTile tile, TileMoveDirection moveDirection)
    {
        if (tile == ownerTile)
        {
            isSwitching = true;
			if (scaleTween != null)
			{
				scaleTween.Kill(false);
				scaleTween = null;
			}
        }

	    if (tile != null && tile == ownerTile)
	    {
		    ActivateGlowsForTilesThatWillBeMatched(tile, moveDirection);
		}
    }

    private void HandlerOnUserTilesSwitchBad(AbstractTile arg1, AbstractTile arg2)
    {
        // Only the two swapped tiles react; the initiator also drops its glow, and both play
        // FailSwitch.
        if (arg1 != ownerTile && arg2 != ownerTile)
        {
            return;
        }

        isSwitching = false;

        if (arg1 == ownerTile)
        {
            if (isGlowing)
            {
                UndoGlow();
            }

            if (rendererAnimator != null)
            {
                if (isNormalRenderer)
                {
                    rendererAnimator.enabled = true;
                }

                rendererAnimator.SetTrigger("FailSwitch");
            }
        }

		else if (rendererAnimator != null)
		{
			if (isNormalRenderer)
			{
				rendererAnimator.enabled = true;
			}

			rendererAnimator.SetTrigger("FailSwitch");
        }

    }

	private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
	{
		if (arg1 == ownerTile || arg2 == ownerTile)
		{
			// Matched tiles skip the lock. Otherwise NewMove is passed as the callback, and
			// NewMove itself calls UnlockMoveTurn, so the lock and its release stay paired.
			if (!ownerTile.IsMatched)
			{
				Singleton<Match3Manager>.Instance.match3TurnDirector.LockMoveTurn(this, Match3TurnDirector.TurnStates.Basic, 0, 
					() => NewMove(arg1, arg2));
			}
        }
    }

    private void NewMove(AbstractTile arg1, AbstractTile arg2)
    {
        if (isGlowing)
        {
            UndoGlow();
        }
        isSwitching = false;
        Singleton<Match3Manager>.Instance.match3TurnDirector.UnlockMoveTurn(
            "SWNormal_EffectsController", Match3TurnDirector.TurnStates.Basic);
    }

	private void HandleOnBreakGemEvent(AbstractTile obj)
	{
		if (obj == ownerTile)
		{
			// Permanent glow also unsubscribes this controller, so the glow survives later finger
			// and move events.
			ActivateGlowPermanently();
			LaunchScalePunch();
		}
	}

	private void HandleOnBlockTileScalePunchNeeded(AbstractTile tile)
	{
		if (ownerTile == tile)
		{
			isBlockingScalePunch = true;
		}
	}

	/// <summary>
	/// Acts only when not already glowing: a tile glowing from a finger press stays subscribed and
	/// gets no watcher. Unsubscribing keeps finger-up and NewMove from undoing this glow.
	/// </summary>
	public void ActivateGlowPermanently(List<AbstractTile> futureMatch = null)
    {
        if (!isGlowing)
        {
            DoGlow();
            Desubscribe();
            if (futureMatch != null)
            {
                StartCoroutine(CancelPermaGlowIfNeeded(futureMatch));
            }
        }
    }

    private IEnumerator CancelPermaGlowIfNeeded(List<AbstractTile> futureMatch)
    {
        var matchWillHappen = true;
        // The first check waits one frame; afterwards the match tiles are polled every frame until
        // one of them moves outside a switch or the component's GameObject is destroyed.
        yield return null;
        while (matchWillHappen)
        {
            foreach (var tile in futureMatch)
            {
                // A match tile moving without switching cancels the glow; Rewind returns the scale
                // to the tween's starting value before the tween is killed.
                if (tile.IsMoving && !tile.isTileSwitching)
                {
                    UndoGlow();
                    if (scaleTween != null)
                    {
                        scaleTween.Rewind(true);
                        scaleTween.Kill(false);
                        scaleTween = null;
					}
                    matchWillHappen = false;
                    break;
                }
            }
            yield return null;
        }
    }

    private void DoGlow()
    {
        isGlowing = true;

        if (rendererAnimator != null)
        {
            if (isNormalRenderer)
            {
                rendererAnimator.enabled = true;
            }

            rendererAnimator.SetTrigger("GlowForward");
        }
    }

	private void UndoGlow()
	{
		isGlowing = false;

		if (rendererAnimator != null)
		{
			rendererAnimator.SetTrigger("GlowBackward");
		}
	}

	/// <summary>
	/// The target is the current scale times scaleMultiplier, so calls compound: a completed punch
	/// from 1.0 leaves 1.1, and the next one targets 1.21.
	/// </summary>
	public void LaunchScalePunch()
	{
		if (isBlockingScalePunch)
			return;
		if (scaleTween != null)
		{
			scaleTween.Kill(false);
			scaleTween = null;
		}
		scaleTween = ownerTile.tileModelTransform.DOScale(ownerTile.tileModelTransform.localScale * scaleMultiplier, scaleAnimDuration);
	}

    private void ActivateGlowsForTilesThatWillBeMatched(AbstractTile tile1, AbstractTile tile2)
    {
	    if (deviceLevel <= QualityConfig.DeviceLevel.Low)
	    {
		    return;
	    }

		// Two trigger tiles swapped together get no glow preview.
		if (tile1.isTrigger && tile2.isTrigger)
	    {
		    return;
	    }

		if (ownerTile == tile1 || ownerTile == tile2)
	    {
		    // Swaps involving a tile whose tileType is 2 get no glow preview either.
		    if (tile1.tileType != 2 && tile2.tileType != 2)
		    {
				// Pooled list, returned to the pool once the search in this block is done.
				List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
				Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);

				bool moveFound = false;
				PossibleMatch bestMatchForTile1 = null;
				PossibleMatch bestMatchForTile2 = null;
				// Candidates are matches that move tile1 toward tile2 or tile2 toward tile1; for
				// each tile the match with more matcheable tiles wins and ties keep the first.
				// Example: tile1 at row 3 col 2 and tile2 at row 3 col 3 need Right for tile1 and
				// Left for tile2.
				for (int i = 0; i < possibleMatches.Count; i++)
				{
					if (possibleMatches[i].toMoveTile == tile1 &&
						possibleMatches[i].directionToMove == GetDirection(tile1.BoardPiece.BoardPosition, tile2.BoardPiece.BoardPosition))
					{
						moveFound = true;
						if (bestMatchForTile1 == null)
						{
							bestMatchForTile1 = possibleMatches[i];
						}
						else if (bestMatchForTile1.matcheableTiles.Count < possibleMatches[i].matcheableTiles.Count)
						{
							bestMatchForTile1 = possibleMatches[i];
						}
					}

					if (possibleMatches[i].toMoveTile == tile2 &&
						possibleMatches[i].directionToMove == GetDirection(tile2.BoardPiece.BoardPosition, tile1.BoardPiece.BoardPosition))
					{
						moveFound = true;
						if (bestMatchForTile2 == null)
						{
							bestMatchForTile2 = possibleMatches[i];
						}
						else if (bestMatchForTile2.matcheableTiles.Count < possibleMatches[i].matcheableTiles.Count)
						{
							bestMatchForTile2 = possibleMatches[i];
						}
					}

					// The scan stops once both tiles have a candidate, so later, larger matches
					// are not compared.
					if (bestMatchForTile1 != null && bestMatchForTile2 != null)
					{
						break;
					}
				}

				if (moveFound)
				{
					// Nothing glows unless this tile belongs to a chosen match; then every tile of
					// it that has this controller on its renderer glows permanently and watches
					// the match list.
					if ((bestMatchForTile1 != null && bestMatchForTile1.matcheableTiles.Contains(ownerTile)) ||
						(bestMatchForTile2 != null && bestMatchForTile2.matcheableTiles.Contains(ownerTile)))
					{
						SWNormal_EffectsController effect = null;
						if (bestMatchForTile1 != null)
						{
							foreach (var tile in bestMatchForTile1.matcheableTiles)
							{
								effect = tile.tileGraphicController.GetRendererComponent().GetComponent<SWNormal_EffectsController>();
								if (effect != null)
								{
									effect.ActivateGlowPermanently(bestMatchForTile1.matcheableTiles);

									// The moved tile gets no scale punch; the rest of the match
									// does.
									if (tile != bestMatchForTile1.toMoveTile)
									{
										effect.LaunchScalePunch();
									}
								}
							}
						}

						if (bestMatchForTile2 != null)
						{
							foreach (var tile in bestMatchForTile2.matcheableTiles)
							{
								effect = tile.tileGraphicController.GetRendererComponent().GetComponent<SWNormal_EffectsController>();
								if (effect != null)
								{
									effect.ActivateGlowPermanently(bestMatchForTile2.matcheableTiles);

									if (tile != bestMatchForTile2.toMoveTile)
									{
										effect.LaunchScalePunch();
									}
								}
							}
						}
					}
				}
				GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
			}

		}
    }

    /// <summary>
    /// Swap into an empty piece: only one tile moves, and its direction comes straight from
    /// moveDirection.
    /// </summary>
    private void ActivateGlowsForTilesThatWillBeMatched(AbstractTile tile1, TileMoveDirection moveDirection)
    {
		if (deviceLevel <= QualityConfig.DeviceLevel.Low)
		{
			return;
		}

		if (ownerTile == tile1)
	    {
		    if (tile1.tileType != 2)
		    {
			    List<PossibleMatch> possibleMatches = GenericListPool<PossibleMatch>.GetList();
			    Singleton<Match3Manager>.Instance.matchesController.FindPossibleMatches(ref possibleMatches, true);

			    bool moveFound = false;
			    PossibleMatch bestMatchForTile1 = null;
			    for (int i = 0; i < possibleMatches.Count; i++)
			    {
				    if (possibleMatches[i].toMoveTile == tile1 &&
				    possibleMatches[i].directionToMove == GetDirection(moveDirection))
				    {
					    moveFound = true;
					    if (bestMatchForTile1 == null)
					    {
						    bestMatchForTile1 = possibleMatches[i];
					    }
					    else if (bestMatchForTile1.matcheableTiles.Count < possibleMatches[i].matcheableTiles.Count)
					    {
						    bestMatchForTile1 = possibleMatches[i];
					    }
				    }

				    // Breaking right after the first candidate means the first listed match for
				    // that direction is used, and the size comparison above never gets to replace
				    // it.
				    if (bestMatchForTile1 != null)
				    {
					    break;
				    }
			    }

			    if (moveFound)
			    {
				    if ((bestMatchForTile1 != null && bestMatchForTile1.matcheableTiles.Contains(ownerTile)))
				    {
					    SWNormal_EffectsController effect = null;
					    if (bestMatchForTile1 != null)
					    {
						    foreach (var tile in bestMatchForTile1.matcheableTiles)
						    {
							    effect = tile.tileGraphicController.GetRendererComponent().GetComponent<SWNormal_EffectsController>();
							    if (effect != null)
							    {
								    effect.ActivateGlowPermanently(bestMatchForTile1.matcheableTiles);

								    if (tile != bestMatchForTile1.toMoveTile)
								    {
									    Debug.Log("ActivateGlowsForTilesThatWillBeMatched LaunchScalePunch " + tile.name);
									    effect.LaunchScalePunch();
								    }
							    }
						    }
					    }
				    }
			    }
			    GenericListPool<PossibleMatch>.RecycleList(possibleMatches);
		    }
	    }
    }

    /// <summary>
    /// Rows grow downward, so a smaller dest row means Up: orig row 4 col 2 and dest row 3 col 2
    /// give Up. Any column difference is treated as horizontal, with rows ignored.
    /// </summary>
    private DirectionToMoveTile GetDirection(BoardCoord orig, BoardCoord dest)
    {
		if (orig.col == dest.col)
	    {
		    if (orig.row > dest.row)
		    {
			    return DirectionToMoveTile.Up;
		    }
		    else
		    {
				return DirectionToMoveTile.Down;
			}
	    }
		else
	    {
		    if (orig.col > dest.col)
		    {
				return DirectionToMoveTile.Left;
		    }
		    else
		    {
				return DirectionToMoveTile.Right;
			}
		}
    }

	private DirectionToMoveTile GetDirection(TileMoveDirection moveDirection)
	{
		// Directions without a case stay None.
		DirectionToMoveTile dir = DirectionToMoveTile.None;

		switch (moveDirection)
		{
			case TileMoveDirection.Top:
				dir = DirectionToMoveTile.Up;
				break;
			case TileMoveDirection.Right:
				dir = DirectionToMoveTile.Right;
				break;
			case TileMoveDirection.Bottom:
				dir = DirectionToMoveTile.Down;
				break;
			case TileMoveDirection.Left:
				dir = DirectionToMoveTile.Left;
				break;
		}

		return dir;
	}
}
