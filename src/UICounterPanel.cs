using DG.Tweening;
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Layout;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Boilerplate panel to show the state of a goal in the level.
/// It's based on a background and a bar image, with a text and an icon of a tile to indicate what to do.
/// This code is used by <see cref="UICounterPanelConfigurator"/>.
/// <para>A png for a fill bar, and a png for a bar background are the minimum resources needed.</para>
/// </summary>
[RequireComponent(typeof(SendSpecificTileToUI))]
public class UICounterPanel : MonoBehaviour
{
    /// <summary>
    /// Check if it's Initialized.
    /// </summary>
    public bool IsInit
    {
        get
        {
            return isInit;
        }
    }

    /// <summary>
    /// Check if it's Blocked by a system mid-action.
    /// </summary>
    public bool IsBlocked
    {
        get
        {
            return isBlocked;
        }
    }

    /// <summary>
    /// It's the event whenever turns are updated increasing the number.
    /// It's a Int of the current number of turns.
    /// </summary>
    public static Action<int> OnUpdatedCurrentTurn;

    [Header("Internal references")]
    public Image frameBackground;
    public Image characterIcon;
    public Image gemIcon;
    public Text score;
    public Text bigScore;
    public Image bar;
    public Image progressBar;

    [Header("Background options")]
    public Sprite noBarBackground;
    public Sprite withBarBackground;
    public Sprite withBarBackgroundRed;

    public Material blackAndWhiteMaterial;

    public Transform withBarTextTransform;
    public Transform withTurnCounterTransform;

    private UICounterPanelData panelData;
    private DestroyTilesPair destroyTile;

    private SendSpecificTileToUI sendSpecificTileToUI;
    private int tilesToReachCount;

    private bool isFinished;

    // Animation helpers
    private Tweener barFillTween;
    private bool isBlocked;

    private int turnsToAct;
    private int currentTurns;

    private bool isTurnsCounterBlocked;

    private int excessValue;
    private bool isInit;

    /// <summary>
    /// Starts hidden; it is only activated by AppearProcess, either right away or at the configured
    /// game moment.
    /// </summary>
    private void Awake()
    {
        sendSpecificTileToUI = GetComponent<SendSpecificTileToUI>();
        isFinished = false;
        tilesToReachCount = 0;
        currentTurns = 0;
        isTurnsCounterBlocked = false;
        excessValue = 0;

        // Deactivating here means OnDisable runs once before anything has subscribed, which is
        // harmless because removing an absent handler does nothing.
        gameObject.SetActive(false);
    }

    private void LateUpdate()
    {
        // Dereferences panelData, so InitComponent must have been called before the first frame in
        // which the panel is active.
        if (panelData.UICounterFollowsTransform)
        {
            SetPanelPosition();
        }
    }

    /// <summary>
    /// Handlers are removed on every disable, and AppearLogic does not add them again, so a panel
    /// that is disabled and then re-enabled stops receiving tile and turn events.
    /// </summary>
    private void OnDisable()
    {
        Unsubscribe();
    }

    private void OnDestroy()
    {
        Unsubscribe();

        StopAllCoroutines();
    }

    /// <summary>
    /// Unsubscribing the events about tile.
    /// </summary>
    public void Unsubscribe()
    {
        SendSpecificTileToUI.OnSpecificTileLaunchedToUI -= HandleOnSpecificTileLaunchedToUI;
        SendSpecificTileToUI.OnSpecificTileReachedUI -= HandleOnSpecificTileReachedUI;
        Match3TurnDirector.OnNewMove -= HandleOnNewMove;
        Match3Logic.OnFreeFall -= HandleOnFreeFall;
        Match3Logic.OnWinGame -= HandleOnWinGame;
        Match3Logic.OnLoseGame -= HandleOnLoseGame;
    }

    /// <summary>
    /// Counts fake tiles still in flight, so the goal can close the sender once the in-flight tiles
    /// alone will fill it.
    /// </summary>
    private void HandleOnSpecificTileLaunchedToUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
    {
        // The event is static and shared by every panel, so only this panel's own sender is
        // handled.
        if (this.sendSpecificTileToUI != sendSpecificTileToUI)
            return;

        if (sendSpecificTileToUI.isCaptingTiles)
        {
            tilesToReachCount++;
        }

        // Example: number 10, current 7, with 3 in flight gives 10 >= 10, so no more tiles are
        // launched.
        if (CheckIsUIFull())
        {
            DisableSpecificSender();
        }
    }

    /// <summary>
    /// Each arrival adds the tile's value until the goal is reached; arrivals after that add 1 each
    /// to excessValue, whatever their value.
    /// </summary>
    private void HandleOnSpecificTileReachedUI(SendSpecificTileToUI sendSpecificTileToUI, AbstractTile tile)
    {
        if (this.sendSpecificTileToUI != sendSpecificTileToUI)
            return;

        if (sendSpecificTileToUI.isCaptingTiles)
        {
            tilesToReachCount--;

            if (destroyTile.current < destroyTile.number)
            {
                destroyTile.current += tile.TileValue;
            }
            else
            {
                excessValue++;
            }

            string overrideText = string.Format("-{0}", tile.TileValue);

            // Once current has passed the goal, the update is shown without a floating label.
            if (destroyTile.current > destroyTile.number)
            {
                UpdatePanelUI(false, false, overrideText);
            }
            else
            {
                UpdatePanelUI(false, true, overrideText);
            }
        }
    }

    /// <summary>
    /// Turns are clamped at turnsToAct, and the overflow is kept in excessValue. Example:
    /// turnsToAct 3 and a 4th move leaves current 3 and excess 1.
    /// </summary>
    private void HandleOnNewMove(AbstractTile arg1, AbstractTile arg2)
    {
        currentTurns++;

        if (currentTurns > turnsToAct)
        {
            excessValue += currentTurns - turnsToAct;
            currentTurns = turnsToAct;
        }

        UpdatePanelUI(false, false);

        if (OnUpdatedCurrentTurn != null)
        {
            OnUpdatedCurrentTurn(currentTurns);
        }
    }

    private void HandleOnLoseGame()
    {
        FinishPanelUI();
    }

    private void HandleOnFreeFall()
    {
        FinishPanelUI();
    }

    private void HandleOnWinGame()
    {
        FinishPanelUI();
    }

    /// <summary>
    /// It inits the <see cref="UICounterPanel"/> given some raw data.
    /// </summary>
    /// <param name="_panelData"></param>
    public void InitComponent(UICounterPanelData _panelData)
    {
        panelData = _panelData;

        // Works on a new pair built from the data, so the panel's progress is kept separate from
        // panelData.tilePair.
        destroyTile = new DestroyTilesPair(panelData.tilePair);

        characterIcon.sprite = panelData.characterIcon;

        if (!panelData.isRepresentingPanel)
        {
            gemIcon.sprite = panelData.gemIcon;
        }
        else
        {

            gemIcon.gameObject.SetActive(false);
            score.gameObject.SetActive(false);

            bigScore.gameObject.SetActive(true);

            // From here on, every text update and fade goes to bigScore instead of the small
            // label.
            score = bigScore;
        }

        if (!panelData.isRepresentingPanel)
        {
            if (!panelData.isTurnPanel)
            {
                InitializeSendSpecificTile(destroyTile);
            }
            else
            {
                turnsToAct = panelData.turnsToAct;

                gemIcon.enabled = false;

                // Only the x position is moved, to the turn-counter slot; y and z stay as laid
                // out.
                score.transform.position = new Vector3(withTurnCounterTransform.position.x, score.transform.position.y, score.transform.position.z);
            }
        }

        frameBackground.sprite = noBarBackground;

        if (panelData.usesBar)
        {
            bar.gameObject.SetActive(true);
            progressBar.gameObject.SetActive(true);
        }
        else
        {
            bar.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);
        }

        if (!panelData.usesText)
        {
            score.gameObject.SetActive(false);
        }

        // Fix nested UI canvas
        transform.SetParent(Singleton<SWGame>.Instance.UI.characterUiAnchors[0].parent);

        Camera FromCamera = null;
        Camera ToCamera = Singleton<SWGame>.Instance.UI.uiCamera;

        Vector3 UiPosition = Vector3.zero;

        if (panelData.usesUIAnchors)
        {
            FromCamera = Singleton<SWGame>.Instance.UI.uiCamera;
        }
        else
        {
            switch (panelData.originCamera)
            {
                case UICounterPanelData.OriginCamera.LayoutCamera:
                    FromCamera = Singleton<SWGame>.Instance.worldMiddleGroundCamera;
                    break;
                case UICounterPanelData.OriginCamera.BoardCamera:
                    FromCamera = Singleton<Match3Manager>.Instance.gameCamera;
                    break;
                case UICounterPanelData.OriginCamera.UICamera:
                    FromCamera = Singleton<SWGame>.Instance.UI.uiCamera;
                    break;
            }

        }


        if (panelData.usesUIAnchors)
        {
            UiPosition = Singleton<SWGame>.Instance.UI.GetAnchorAvailable().position;
        }
        else
        {
            UiPosition = panelData.panelUiTransform.position;
        }

        // Converts the world point to screen space with the origin camera, then back to world
        // space with the UI camera. FromCamera stays null for any OriginCamera value not listed.
        transform.position = ToCamera.ScreenToWorldPoint(FromCamera.WorldToScreenPoint(UiPosition));

        UpdatePanelUI(true, true);

        // When a moment is given, showing the panel and subscribing to events are deferred to that
        // game action. isInit is still set right away.
        if (panelData.stageToAppear != ActionMoments.None)
        {
            Singleton<SWGame>.Instance.Logic.AddActionSpecified(panelData.stageToAppear, AppearLogic);
        }
        else
        {
            AppearLogic();
        }

        isInit = true;
    }

    /// <summary>
    /// Returns true, presumably as the completion result the action system expects.
    /// </summary>
    private bool AppearLogic()
    {
        AppearProcess();

        if (!panelData.isRepresentingPanel)
        {
            if (!panelData.isTurnPanel)
            {
                SendSpecificTileToUI.OnSpecificTileLaunchedToUI += HandleOnSpecificTileLaunchedToUI;
                SendSpecificTileToUI.OnSpecificTileReachedUI += HandleOnSpecificTileReachedUI;
            }
            else
            {
                // Skips subscribing if BlockTurnCount already ran before the panel appeared. In
                // that case UnblockTurnCount subscribes later.
                if (!isTurnsCounterBlocked)
                {
                    Match3TurnDirector.OnNewMove += HandleOnNewMove;
                    isTurnsCounterBlocked = false;
                }
            }

            Match3Logic.OnFreeFall += HandleOnFreeFall;
            Match3Logic.OnWinGame += HandleOnWinGame;
            Match3Logic.OnLoseGame += HandleOnLoseGame;
        }

        return true;
    }

    /// <summary>
    /// Counts the tiles in flight as well as the arrived ones, so the sender stops before the goal
    /// can be overshot.
    /// </summary>
    private bool CheckIsUIFull()
    {
        if (destroyTile.current + tilesToReachCount >= destroyTile.number)
        {
            return true;
        }

        return false;
    }

    private IEnumerator TintRedAndBack()
    {
        frameBackground.sprite = withBarBackgroundRed;

        yield return new WaitForSeconds(0.3f);

        frameBackground.sprite = withBarBackground;
    }

    /// <summary>
    /// Waits until every fake tile has landed, so the final count is shown before the panel exits.
    /// </summary>
    private IEnumerator FinishWhenAllFakeTilesReachUI()
    {
        while (tilesToReachCount > 0)
        {
            yield return null;
        }

        DisableSpecificSender();

        switch (panelData.exitMode)
        {
            case UICounterPanelExitMode.InstantDisable:
                gameObject.SetActive(false);
                break;
            case UICounterPanelExitMode.FadeOut:
                DissapearProcess();

                // Waits for the fade to end; the object itself stays active.
                yield return new WaitForSeconds(panelData.tintOrFadeTime);
                break;
            case UICounterPanelExitMode.StuckOnGrey:
                bar.gameObject.SetActive(false);
                progressBar.gameObject.SetActive(false);

                frameBackground.material = blackAndWhiteMaterial;
                break;
            case UICounterPanelExitMode.InstantDestroy:
                Destroy(gameObject);
                break;
        }
    }

    /// <summary>
    /// Rolls one goal's worth of progress into the next cycle. Example: number 5, current 5, excess
    /// 2 gives current 2 and excess 0. isBlocked is set only after the tiles have landed.
    /// </summary>
    private IEnumerator BlockUIPanelWhenAllFakeTilesReachUI()
    {
        while (tilesToReachCount > 0)
        {
            yield return null;
        }

        destroyTile.current -= destroyTile.number;

        destroyTile.current += excessValue;
        excessValue = 0;

        if (destroyTile.current >= destroyTile.number)
        {
            excessValue = destroyTile.current - destroyTile.number;
            destroyTile.current = destroyTile.number;
        }

        DisableSpecificSender();

        DissapearProcess();

        isBlocked = true;
    }

    /// <summary>
    /// Sets every element to alpha 0 before activating, so the panel fades in instead of popping
    /// in.
    /// </summary>
    private void AppearProcess()
    {
        frameBackground.color = new Color(frameBackground.color.r, frameBackground.color.g, frameBackground.color.b, 0);
        characterIcon.color = new Color(characterIcon.color.r, characterIcon.color.g, characterIcon.color.b, 0);
        gemIcon.color = new Color(gemIcon.color.r, gemIcon.color.g, gemIcon.color.b, 0);
        score.color = new Color(score.color.r, score.color.g, score.color.b, 0);
        bar.color = new Color(bar.color.r, bar.color.g, bar.color.b, 0);
        progressBar.color = new Color(progressBar.color.r, progressBar.color.g, progressBar.color.b, 0);

        SetPanelPosition();

        gameObject.SetActive(true);

        frameBackground.DOFade(1, panelData.tintOrFadeTime);
        characterIcon.DOFade(1, panelData.tintOrFadeTime);
        gemIcon.DOFade(1, panelData.tintOrFadeTime);
        score.DOFade(1, panelData.tintOrFadeTime);
        bar.DOFade(1, panelData.tintOrFadeTime);
        progressBar.DOFade(1, panelData.tintOrFadeTime);
    }

    private void SetPanelPosition()
    {
        if (panelData.UICounterFollowsTransform)
        {
            Camera fromCamera = null;

            switch (panelData.originCamera)
            {
                case UICounterPanelData.OriginCamera.LayoutCamera:
                    fromCamera = Singleton<SWGame>.Instance.worldMiddleGroundCamera;
                    break;
                case UICounterPanelData.OriginCamera.BoardCamera:
                    fromCamera = Singleton<Match3Manager>.Instance.gameCamera;
                    break;
                case UICounterPanelData.OriginCamera.UICamera:
                    fromCamera = Singleton<SWGame>.Instance.UI.uiCamera;
                    break;
            }

            // Called every LateUpdate when following; this needs trasnformToFollow to be assigned.
            transform.position = Singleton<SWGame>.Instance.UI.uiCamera.ScreenToWorldPoint(fromCamera.WorldToScreenPoint(panelData.trasnformToFollow.position));

            // Z is forced to 0 so the panel stays on the UI plane.
            transform.position = new Vector3(transform.position.x, transform.position.y, 0);
        }
    }

    private void DissapearProcess()
    {
        frameBackground.DOFade(0, panelData.tintOrFadeTime);
        characterIcon.DOFade(0, panelData.tintOrFadeTime);
        gemIcon.DOFade(0, panelData.tintOrFadeTime);
        score.DOFade(0, panelData.tintOrFadeTime);
        bar.DOFade(0, panelData.tintOrFadeTime);
        progressBar.DOFade(0, panelData.tintOrFadeTime);
    }

    /// <summary>
    /// The "Reset" text only reaches the floating label when a label is requested, and this call
    /// passes false, so it is never shown.
    /// </summary>
    private IEnumerator UnBlockPanelUIWithAnim()
    {
        UpdatePanelUI(false, false, "Reset");

        AppearProcess();

        isBlocked = false;

        yield return new WaitForSeconds(panelData.tintOrFadeTime);

        // Finishing while blocked is deferred to this point. FinishPanelUI returns at once because
        // isFinished is already true.
        if (!isFinished)
        {
            EnableSpecificSender();
        }
        else
        {
            FinishPanelUI();
        }

    }

    /// <summary>
    /// Blocks the Panel logic and stops reacting to tiles to reach.
    /// </summary>
    public void BlockUIPanel()
    {
        // Ignored when the panel is inactive, because coroutines cannot start on an inactive
        // object.
        if (isFinished || IsBlocked || !gameObject.activeInHierarchy)
            return;

        StartCoroutine(BlockUIPanelWhenAllFakeTilesReachUI());
    }

    /// <summary>
    /// Unblocks the Panel logic and resumes it with an UI animation.
    /// </summary>
    public void UnBlockUIPanel()
    {
        if (isFinished || !IsBlocked || !gameObject.activeInHierarchy)
            return;

        UnblockTurnCount();

        // Clamps to the goal so the bar never goes over full. The overshoot replaces any previous
        // excessValue instead of adding to it.
        if (destroyTile.current >= destroyTile.number)
        {
            excessValue = destroyTile.current - destroyTile.number;
            destroyTile.current = destroyTile.number;
        }

        StartCoroutine(UnBlockPanelUIWithAnim());
    }

    /// <summary>
    /// It resets the panel UI to step 0 of either turns or destroy tiles.
    /// </summary>
    public void ResetUI()
    {
        if (panelData.isTurnPanel)
        {
            currentTurns = 0;
        }
        else
        {
            destroyTile.current = 0;
        }

        excessValue = 0;

        UpdatePanelUI(false, false);
    }

    /// <summary>
    /// It does the UI Goal tint whenever a hit is received.
    /// </summary>
    public void HitPanelUI()
    {
        if (panelData.usesBar && isActiveAndEnabled)
        {
            StartCoroutine(TintRedAndBack());
        }
    }

    /// <summary>
    /// It marks the goal as done and removes it from the UI.
    /// It also waits of all flying goal tiles reached the UI and then plays a exit animation.
    /// They are also disabled on creation and exit on the end of the level.
    /// </summary>
    public void FinishPanelUI()
    {
        // Runs at most once. Win, lose and free fall all lead here.
        if (isFinished)
            return;

        isFinished = true;

        StartCoroutine(FinishWhenAllFakeTilesReachUI());
    }

    /// <summary>
    /// It sets the current number of destroyed tiles that counts towards the goal.
    /// </summary>
    /// <param name="destroyTilesNumber"></param>
    public void SetCurrentDestroyTiles(int destroyTilesNumber)
    {
        // destroyTile is null only before InitComponent. UpdatePanelUI still runs afterwards.
        if(destroyTile == null)
        {
            Debug.LogError("[UICounterPanel] - SetCurrentDestroyTiles: destroyTile is NULL!!");
        }
        else
        {
            // Overflow carried from earlier cycles is added first, then clamped again. Example:
            // number 10, set 9, excess 3 gives current 10 and excess 2.
            destroyTile.current = destroyTilesNumber;

            destroyTile.current += excessValue;
            excessValue = 0;

            if (destroyTile.current >= destroyTile.number)
            {
                excessValue = destroyTile.current - destroyTile.number;
                destroyTile.current = destroyTile.number;
            }
        }

        UpdatePanelUI(false, false);
    }

    /// <summary>
    /// It sets the current number of turns.
    /// </summary>
    /// <param name="turnNumber"></param>
    public void SetCurrentTurns(int turnNumber)
    {
        currentTurns = turnNumber;

        if (currentTurns > turnsToAct)
        {
            excessValue += currentTurns - turnsToAct;
            currentTurns = turnsToAct;
        }

        UpdatePanelUI(false, false);

        if (OnUpdatedCurrentTurn != null)
        {
            OnUpdatedCurrentTurn(currentTurns);
        }
    }

    /// <summary>
    /// It returns the current number of turns.
    /// </summary>
    /// <returns></returns>
    public int GetCurrentTurns()
    {
        return currentTurns;
    }

    /// <summary>
    /// It blocks the panel that counts turns and was set as a Turn Panel.
    /// </summary>
    public void BlockTurnCount()
    {
        if (panelData.isTurnPanel && !isTurnsCounterBlocked)
        {
            Match3TurnDirector.OnNewMove -= HandleOnNewMove;
            isTurnsCounterBlocked = true;
        }
    }

    /// <summary>
    /// It unblocks the panel that counts turns and was set as a Turn Panel.
    /// </summary>
    public void UnblockTurnCount()
    {
        // Re-subscribes to moves and applies any carried overflow, clamped to turnsToAct.
        if (panelData.isTurnPanel && isTurnsCounterBlocked)
        {
            Match3TurnDirector.OnNewMove += HandleOnNewMove;
            isTurnsCounterBlocked = false;

            currentTurns += excessValue;
            excessValue = 0;

            if (currentTurns > turnsToAct)
            {
                excessValue = currentTurns - turnsToAct;
                currentTurns = turnsToAct;
            }
        }
    }

    /// <summary>
    /// It updates the panel UI.
    /// </summary>
    /// <param name="isInitialization"></param>
    /// <param name="needsFloatingLabel"></param>
    /// <param name="overrideText"></param>
    private void UpdatePanelUI(bool isInitialization = false, bool needsFloatingLabel = true, string overrideText = null)
    {
        if (panelData.usesBar)
        {
            UpdateBar(isInitialization);
        }

        if (panelData.usesText)
        {
            UpdateScoreText(isInitialization);

            if (!isInitialization && needsFloatingLabel)
            {
                LaunchFloatingLabel(overrideText);
            }
        }
    }

    /// <summary>
    /// Updates the bar component of the panel UI.
    /// </summary>
    /// <param name="isInitialization"></param>
    private void UpdateBar(bool isInitialization = false)
    {
        float progress;

        if (panelData.isTurnPanel)
        {
            // If turnsToAct is 0 the division gives NaN or infinity; the same holds for number 0
            // on tile panels.
            progress = (float)currentTurns / (float)turnsToAct;
        }
        else
        {
            progress = (float)destroyTile.current / (float)destroyTile.number;
        }

        // Retargets a running fill tween instead of stacking a new one, so quick updates do not
        // fight each other.
        if (barFillTween != null && barFillTween.IsPlaying())
        {
            barFillTween.ChangeValues(bar.fillAmount, progress);
        }
        else
        {
            barFillTween = bar.DOFillAmount(progress, 0.25f).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// Updates the text component of the panel UI.
    /// </summary>
    /// <param name="isInitialization"></param>
    private void UpdateScoreText(bool isInitialization = false)
    {
        if (panelData.isTurnPanel)
        {
            score.text = currentTurns.ToString() + "/" + turnsToAct.ToString();
        }
        else
        {
            if (panelData.isRepresentingPanel)
            {
                score.text = destroyTile.current.ToString();
            }
            else
            {
                score.text = destroyTile.current.ToString() + "/" + destroyTile.number.ToString();
            }
        }
    }

    /// <summary>
    /// It launches a floating label visual component depending on either decrementing the turn counter or just sending tiles to the panel panel.
    /// </summary>
    /// <param name="overrideText"></param>
    private void LaunchFloatingLabel(string overrideText = null)
    {
        string text;

        if (overrideText != null)
        {
            text = overrideText;
        }
        else
        {
            if (panelData.isDecrementing)
            {
                text = "-1";
            }
            else
            {
                text = "+1";
            }
        }

        SpawnFloatingLabel(text);
    }

    /// <summary>
    /// It initializes the tile sender depending on color or only sending a not destructable number of tiles.
    /// </summary>
    /// <param name="_tilePair"></param>
    private void InitializeSendSpecificTile(DestroyTilesPair _tilePair)
    {
        sendSpecificTileToUI.specificSenderData.isByColor = _tilePair.isByColor;
        sendSpecificTileToUI.specificSenderData.specificColor = _tilePair.tileColor;
        sendSpecificTileToUI.fakeTileSprite = gemIcon.sprite;
        sendSpecificTileToUI.Enable();
    }

    /// <summary>
    /// Disabling the tile spawner.
    /// </summary>
    private void DisableSpecificSender()
    {
        StartCoroutine(OneFrameDelayDisableSpecificSender());
    }

    /// <summary>
    /// Waiting one frame until the Unity's object disposal frame passes to disable the spawner,
    /// but only if there's nothing left to teleport.
    /// </summary>
    /// <returns></returns>
    private IEnumerator OneFrameDelayDisableSpecificSender()
    {
        while (tilesToReachCount > 0)
        {
            yield return null;
        }

        sendSpecificTileToUI.Disable();
    }

    /// <summary>
    /// Enabling the tile spawner.
    /// </summary>
    private void EnableSpecificSender()
    {
        StartCoroutine(OneFrameDelayEnableSpecificSender());
    }

    /// <summary>
    /// Pausing the tile spawning for one frame so the object system can catch up with all the object disposals.
    /// </summary>
    /// <returns></returns>
    private IEnumerator OneFrameDelayEnableSpecificSender()
    {
        // Skips one frame before re-enabling so that objects destroyed this frame are gone first.
        yield return null;

        if (!panelData.isTurnPanel)
        {
            sendSpecificTileToUI.Enable();
        }
    }

    public SendSpecificTileToUI GetSendSpecificTileToUI()
    {
        return sendSpecificTileToUI;
    }

    private void SpawnParticlesUiEffect()
    {
        GameObject ps = Instantiate(panelData.goalUpdatedParticlesPrefab, transform.position, transform.rotation);

        ps.transform.SetParent(Singleton<Match3Manager>.Instance.fxPool);

        // The particle object destroys itself after 5 seconds.
        Destroy(ps, 5);
    }

    private void SpawnFloatingLabel(string text)
    {
        Singleton<SWGame>.Instance.UI.scoreSpawner.floatingLabelManager.ManageDecrementLabel(text, transform);
    }
}
