/*
 * Shows one goal slot of a match-3 level: its sprite, how many tiles are still needed, and a tick
 * once the goal is met. InitComponent stores the win condition and tile pair, subscribes to the
 * static goal-info and win events, and either enables the attached SendSpecificTileToUI sender or
 * shuts it down. In sender mode the count moves only when a matching flying tile reaches this
 * frame; otherwise it follows the text pushed through AbstractWinCondition.OnUpdateGoalInfo. Both
 * paths end the same way on completion: show the tick, raise OnGoalCompleted, unlock the frame in
 * Match3Manager.WinConditions and set hasReachedCero. For WinCollectTilesSequential goals,
 * completion also activates the frame at order + 1 in the UI's goalFrames list.
 */
using System;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using ElmeNex.Core.Utils;
using ObnoNex;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The sender component is only guaranteed to exist on the object; the sendSpecificTileToUI field
/// still has to point at it, because DesubscribeAndShutDownSpecificTileSender calls Disable on it
/// without a null check.
/// </summary>
[RequireComponent(typeof(SendSpecificTileToUI))]
public class GoalFrame : MonoBehaviour
{
    public Text label;
    public Image image;
    public GameObject tickComplete;
    public SendSpecificTileToUI sendSpecificTileToUI;

    /// <summary>
    /// These events are static and shared by every GoalFrame, so listeners get the frame instance
    /// to know which goal fired.
    /// </summary>
    public static event Action<GoalFrame> OnGoalFrameReady;

    public static event Action<GoalFrame> OnGoalCompleted;

    public static event Action<GoalFrame> OnGoalUpdated;

    [Space(5)]
    public GameObject goalUpdatedParticlesPrefab;

    /// <summary>
    /// Used only as a filter: HandleOnUpdateGoalInfo compares the broadcast condition to this
    /// reference and ignores all others.
    /// </summary>
    [Space(5)]
    public AbstractWinCondition winCondition;

    /// <summary>
    /// The running punch tween is kept so ScaleFrame can skip starting a second one while the first
    /// is still playing.
    /// </summary>
    [Space(5)]
    [Header("Tweener properties")]
    protected Tweener tweener;

    public Vector3 punch;

    public float tweenTime = 1f;
    public int vibrato = 10;
    public float elasticity = 1f;

    /// <summary>
    /// Position of this frame in the UI's goalFrames list and, for sequential goals, the sequence
    /// index at which this frame becomes the active one.
    /// </summary>
    public int order;
    /// <summary>
    /// Picks which path updates the count: flying-tile arrivals when true, OnUpdateGoalInfo text
    /// when false.
    /// </summary>
    bool usesSendSpecificTileToUi;

    /// <summary>
    /// current is what has been collected so far and number is what is required; the label shows
    /// number minus current in sender mode.
    /// </summary>
    DestroyTilesPair tilePair;
    /// <summary>
    /// Once set, HandleOnUpdateGoalInfo ignores every later update, so a finished goal cannot be
    /// redrawn or completed twice.
    /// </summary>
    bool hasReachedCero;

    /// <summary>
    /// Editor-time default only: wires the first child Text as the label.
    /// </summary>
    private void Reset()
    {
        label = GetComponentInChildren<Text>();
    }

    /// <summary>
    /// Clears the pair and completion flag before InitComponent runs, so a frame starts with no
    /// goal data.
    /// </summary>
    private void Awake()
    {
        tilePair = null;
        hasReachedCero = false;
    }

    /// <summary>
    /// Call this method to set the Goal UI element up.
    /// </summary>
    /// <param name="winCond">The win condition this goal will listen to.</param>
    /// <param name="spr">Sprite to display for this goal type.</param>
    /// <param name="text">Text to display.</param>
    /// <param name="usesSendSpecific">Whether this goal will count tiles on screen, or on a board list.</param>
    /// <param name="_tilePair">The pair of values. The key is the amount of collected tiles - the value is the amount of tiles required.</param>
    /// <param name="order">Order of the goal frame. A 1 means it is the 2nd one. Index takes a 0.</param>
    public void InitComponent(AbstractWinCondition winCond, Sprite spr, string text, bool usesSendSpecific = false, DestroyTilesPair _tilePair = null, int order = 0)
    {       
        // The win condition, mode and order must be stored before the sender is set up, because
        // InitializeSendSpecificTile reads winCondition and order to choose the thumbnail.
        winCondition = winCond;
        usesSendSpecificTileToUi = usesSendSpecific;
        this.order = order;

        SetImage(spr);
        SetLabelText(text);

        // Only the sender path gets its own copy, since that path writes tilePair.current as tiles
        // land; the other path shares the caller's instance and reads its current and number as
        // they change.
        if (_tilePair != null)
        {
            // make a copy of it, careful! _tilePair might be passed by reference, so they'd literally be the same object.
            if (usesSendSpecificTileToUi == false)
            {
                tilePair = _tilePair;
            }
            else
            {
                tilePair = new DestroyTilesPair(_tilePair.tileType, _tilePair.isByColor, _tilePair.tileColor, _tilePair.number, _tilePair.current, _tilePair.specificTileThumbnail);
            }
        }

        // A frame that does not use the sender still has its sender disabled and unhooked, so no
        // fake tiles fly toward it.
        if (usesSendSpecificTileToUi == true)
        {
            InitializeSendSpecificTile(tilePair);
        }
        else
        {
            DesubscribeAndShutDownSpecificTileSender();
        }

        // These subscriptions are removed again in HandleOnWinGame and OnDestroy.
        AbstractWinCondition.OnUpdateGoalInfo += HandleOnUpdateGoalInfo;
        Match3Logic.OnWinGame += HandleOnWinGame;

        // Raised last, so listeners see a frame whose sprite, text and pair are already set.
        if (OnGoalFrameReady != null)
        {
            OnGoalFrameReady(this);
        }
    }

    private void OnDestroy()
    {
        // Static events keep a reference to this handler, so they must be cleared before the
        // object goes away; removing a handler that was never added does nothing.
        SendSpecificTileToUI.OnSpecificTileLaunchedToUI -= HandleOnSpecificTileLaunchedToUI;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
        AbstractWinCondition.OnUpdateGoalInfo -= HandleOnUpdateGoalInfo;
        Match3Logic.OnWinGame -= HandleOnWinGame;

        StopAllCoroutines();
    }

    private void HandleOnSpecificTileLaunchedToUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
    {
        // Every sender broadcasts on the same static event, so only this frame's own sender is
        // handled.
        if (this.sendSpecificTileToUI != sendSpecificTileToUI)
        {
            return;
        }

        // A tile matches by color when the pair is color-based, otherwise by tile type.
        if ((tilePair.isByColor == true && tilePair.tileColor == tile.tileColor) ||
                (tilePair.isByColor == false && tilePair.tileType == tile.tileType))
        {
            // Stops launching once the collected count plus tiles already in flight covers the
            // target, e.g. number 10, current 7 and 3 flying gives 10 >= 10, so no extra tile is
            // sent.
            if (tilePair.current + sendSpecificTileToUI.fakeTilesFlying >= tilePair.number)
            {
                sendSpecificTileToUI.Disable();
            };
        }
    }

    private void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
    {
        if (this.sendSpecificTileToUI != sendSpecificTileToUI)
        {
            return;
        }

        if ((tilePair.isByColor == true && tilePair.tileColor == tile.tileColor) ||
                (tilePair.isByColor == false && tilePair.tileType == tile.tileType))
        {
            // Counts by the tile's value rather than by one per tile, so one arrival can cover
            // several units of the goal.
            int val = tile.TileValue;
            tilePair.current += val;

            if (OnGoalUpdated != null)
            {
                OnGoalUpdated(this);
            }

            // handle it hitting 0
            if (tilePair.current >= tilePair.number)
            {
                // Clamps an overshoot, e.g. number 10, current 9 and a value of 2 gives 11, stored
                // as 10, so the label reads 0 and not -1.
                tilePair.current = tilePair.number;

                if (OnGoalCompleted != null)
                {
                    OnGoalCompleted(this);
                }

                // Completion order: unlock in WinConditions, mark finished, stop the sender and
                // its events, then swap the label for the tick.
                Singleton<Match3Manager>.Instance.WinConditions.Unlock(this);
                hasReachedCero = true;
                DesubscribeAndShutDownSpecificTileSender();
                label.gameObject.SetActive(false);
                tickComplete.SetActive(true);

                // A sequential goal hands over to the next frame as soon as this one fills.
                if (this.winCondition is WinCollectTilesSequential)
                {
                    ChangeToNextGoalFrame(this.winCondition as WinCollectTilesSequential);
                }
            }

            // The sound plays on every matching arrival, not only on completion.
            Singleton<SWGame>.Instance.UI.audioLibrary.ReproduceGoalReachedClip();
            // Shows what is left, e.g. number 10, current 6 gives "4", with a floating "-2" when
            // the tile was worth 2; SetLabelText adds effects only if the text changed.
            SetLabelText((tilePair.number - tilePair.current).ToString(), true, string.Format("-{0}", val));
        }
    }

    private void HandleOnUpdateGoalInfo(AbstractWinCondition winCond, string text, string decrementText, AbstractTile tile)
    {
        // Only the condition this frame was set up with counts, and only until the frame is
        // finished.
        if (winCondition == winCond && !hasReachedCero)
        {
            if (OnGoalUpdated != null)
            {
                OnGoalUpdated(this);
            }

            if (this.winCondition is WinCollectTilesSequential)
            {
                // Only the frame whose order equals the number of finished sequences is live, e.g.
                // after one sequence the frame with order 1 updates and frame 0 has already
                // completed.
                if ((this.winCondition as WinCollectTilesSequential).numberOfSequencesCompleted == this.order)
                {
                    // Sequential frames that use the sender take no label text from here; their
                    // count comes from tile arrivals.
                    if (usesSendSpecificTileToUi == false)
                    {
                        SetLabelText(text, true, decrementText);

                        // On this path completion is read from the shared pair reaching its
                        // target, not from the text.
                        if (tilePair.current == tilePair.number)
                        {
                            label.gameObject.SetActive(false);
                            tickComplete.SetActive(true);
                            ChangeToNextGoalFrame(this.winCondition as WinCollectTilesSequential);

                            if (OnGoalCompleted != null)
                            {
                                OnGoalCompleted(this);
                            }

                            Singleton<Match3Manager>.Instance.WinConditions.Unlock(this);
                            hasReachedCero = true;
                        }
                    }
                }
                else if ((this.winCondition as WinCollectTilesSequential).numberOfSequencesCompleted > this.order)
                {
                    text = "?";
                }
            }
            else
            {
                // Non-sequential goals: a match needs either no pair and no tile, such as non-tile
                // goals, or a tile matching the pair by color or type.
                if (usesSendSpecificTileToUi == false)
                {
                    if ((tilePair == null && tile == null) || ((tilePair.isByColor == true && tilePair.tileColor == tile.tileColor) ||
                            (tilePair.isByColor == false && tilePair.tileType == tile.tileType)))
                    {
                        SetLabelText(text, true, decrementText);

                        // Here completion is detected from the text itself reading "0".
                        if (text == "0")
                        {
                            label.gameObject.SetActive(false);
                            tickComplete.SetActive(true);

                            if (OnGoalCompleted != null)
                            {
                                OnGoalCompleted(this);
                            }

                            Singleton<Match3Manager>.Instance.WinConditions.Unlock(this);
                            hasReachedCero = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// After a win the frame stops taking goal updates; the sender events stay hooked until the
    /// sender is shut down or the frame is destroyed.
    /// </summary>
    private void HandleOnWinGame()
    {
        AbstractWinCondition.OnUpdateGoalInfo -= HandleOnUpdateGoalInfo;
        Match3Logic.OnWinGame -= HandleOnWinGame;
    }

    /// <summary>
    /// The mode flag is set even when the guard below fails, but the sender is only configured and
    /// enabled when it, the win condition and a pair are all present.
    /// </summary>
    public void InitializeSendSpecificTile(DestroyTilesPair tilePair = null)
    {
        usesSendSpecificTileToUi = true;
        if (sendSpecificTileToUI != null && winCondition != null && tilePair != null)
        {

            // Copies the match rule into the sender so it only launches tiles that this goal
            // counts.
            sendSpecificTileToUI.specificSenderData.isByColor = tilePair.isByColor;
            sendSpecificTileToUI.specificSenderData.specificColor = tilePair.tileColor;
            sendSpecificTileToUI.specificSenderData.tileType = tilePair.tileType;

            // Thumbnail fallback chain: the condition's image for this order, then the pair's own
            // thumbnail, then the condition's first image.
            sendSpecificTileToUI.fakeTileSprite = winCondition.GetThumbnail(order);
            if (sendSpecificTileToUI.fakeTileSprite == null)
            {
                sendSpecificTileToUI.fakeTileSprite = tilePair.specificTileThumbnail;
                if (sendSpecificTileToUI.fakeTileSprite == null)
                {
                    sendSpecificTileToUI.fakeTileSprite = winCondition.GetThumbnail(0);
                }
            }
            
            sendSpecificTileToUI.Enable();
            // Subscribed only after the sender is enabled and configured, so every event handled
            // has this frame's filter in place.
            SendSpecificTileToUI.OnSpecificTileLaunchedToUI += HandleOnSpecificTileLaunchedToUI;
            SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
        }
    }

    public void DesubscribeAndShutDownSpecificTileSender()
    {
        // Removing handlers that were never added does nothing, so this can run whether or not
        // InitializeSendSpecificTile subscribed.
        SendSpecificTileToUI.OnSpecificTileLaunchedToUI -= HandleOnSpecificTileLaunchedToUI;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
        sendSpecificTileToUI.Disable();
    }

    private void ChangeToNextGoalFrame(WinCollectTilesSequential winCond)
    {
        // Only orders 0 and 1 advance, to frames 1 and 2; order 2 is treated as the last frame of
        // the sequence.
        if (order < 2)
        {
            GoalFrame nextFrame = Singleton<SWGame>.Instance.UI.goalFrames[order + 1].GetComponent<GoalFrame>();
            // A next frame in sender mode has its sender reset and set up again from its own pair,
            // so it starts launching tiles for its own goal.
            if (nextFrame.usesSendSpecificTileToUi == true)
            {
                nextFrame.DesubscribeAndShutDownSpecificTileSender();
                nextFrame.InitializeSendSpecificTile(nextFrame.tilePair);
            }
            // Clears the condition's waiting flag once the next frame is ready.
            winCond.isWaiting = false;

            // Shows the next frame's full target with a "-?" floating label, since nothing has
            // been collected for it yet.
            nextFrame.SetLabelText(nextFrame.tilePair.number.ToString(), true, "-?");
        }
    }

    private void SpawnParticlesUiEffect()
    {
        if (goalUpdatedParticlesPrefab != null)
        {
            GameObject go = GameObject.Instantiate(goalUpdatedParticlesPrefab, transform.position, transform.rotation) as GameObject;

            if (go != null)
            {
                // Parented under the shared effects pool and destroyed after 5 seconds whether or
                // not the particles have finished.
                go.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);
                GameObject.Destroy(go, 5f);
            }
        }
    }

    protected void ScaleFrame()
    {
        // A new punch starts only when none is running, so fast updates do not stack scale
        // punches.
        if (tweener != null && tweener.IsPlaying() == true)
        {
            return;
        }

        tweener = transform.DOPunchScale(punch, tweenTime, vibrato, elasticity);
    }

    private void SpawnDecrement(string text)
    {
        // Shows the decrement text as a floating label anchored to this frame.
        Singleton<SWGame>.Instance.UI.scoreSpawner.floatingLabelManager.ManageDecrementLabel(text, this.transform, 1f, null, 2);
    }

    /// <summary>
    /// Sets the image. Use this when the Goal itself is based on a % of tiles done (or destroyed).
    /// </summary>
    /// <param name="sprite">The sprite image to use.</param>
    public void SetImage(Sprite sprite)
    {
        // A null sprite keeps whatever image is already assigned.
        if (sprite != null)
        {
            image.sprite = sprite;
        }
    }

    /// <summary>
    /// Sets the label text. Use this when the Goal is about the amount of tiles left to clear (or destroy). 
    /// </summary>
    /// <param name="text">The text to use. Usually the amount of tiles left to clear (or destroy) that is still needed to complete the goal. </param>
    public void SetLabelText(string text, bool showEffect = false, string decrementText = null)
    {
        // Effects fire only when asked for and when the text actually changes, so repeating the
        // same count is silent; with no decrement text, "-1" is shown.
        if (showEffect == true && label.text.Equals(text) == false)
        {
            string decrementStr = decrementText != null ? decrementText : "-1";
            // Any exception from the effects is logged so the label below is still updated.
            try
            {
                SpawnDecrement(decrementStr);
                SpawnParticlesUiEffect();
                ScaleFrame();
            }
            catch (Exception e)
            {
                Debug.Log(e);
            }
        }

        label.text = text;
    }
}
