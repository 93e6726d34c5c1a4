/*
 * Keeps expandable board pieces empty until enough tile value has reached a UI counter panel, then
 * wakes them all. InitComponent collects every ExpandableBoardPiece, marks it empty, resets the
 * count and subscribes to tile-to-UI events; the panel and its SendSpecificTileToUI arrive through
 * OnUICounterPanelCreated. Each tile that reaches this panel adds its TileValue, and reaching
 * tilePair.number finishes the panel and starts AwakeAllExpandablePieces. SetCurrentDestroyTiles
 * sets the count directly and can start the same awakening.
 */
using DG.Tweening;
using ElmeNex.Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using ObnoNex.Game.Match3Engine.LevelControllers;
using UnityEngine;

[RequireComponent(typeof(UICounterPanelConfigurator))]
public class BoardExtenderController : AbstractBoardController
{
    public DestroyTilesPair tilePair;
    public static event Action<List<ExpandableBoardPiece>> OnPreAwakeAllExpandableBoardPieces;
    public static event Action<List<ExpandableBoardPiece>> OnAwakeAllExpandableBoardPieces;
    public float delayToExpand;

    List<ExpandableBoardPiece> expandablePieces;
    UICounterPanel uiCounterPanel;
    UICounterPanelConfigurator uICounterPanelConfigurator;
    SendSpecificTileToUI sendSpecificTileToUI;

    void Awake()
    {
        // The panel-creation handler is hooked here, before InitComponent runs the configurator.
        this.expandablePieces = new List<ExpandableBoardPiece>();
        this.uICounterPanelConfigurator = GetComponent<UICounterPanelConfigurator>();
        UICounterPanelConfigurator.OnUICounterPanelCreated += this.HandleOnUICounterPanelCreated;
    }
    void OnDestroy()
    {
        SendSpecificTileToUI.OnSpecificTileReachedUI -= this.HandleOnSpecificTileReachedUI;
        UICounterPanelConfigurator.OnUICounterPanelCreated -= this.HandleOnUICounterPanelCreated;
        StopAllCoroutines();
    }

    void HandleOnSpecificTileLaunchedToUI(SendSpecificTileToUI _sendSpecificTileToUI, AbstractTile tile)
    {
        if (this.sendSpecificTileToUI != _sendSpecificTileToUI)
            return;
    }

    void HandleOnSpecificTileReachedUI(SendSpecificTileToUI _sendSpecificTileToUI, AbstractTile tile)
    {
        // Tiles delivered by other panels' senders are ignored.
        if (this.sendSpecificTileToUI != _sendSpecificTileToUI)
            return;

        if (this.tilePair.current >= this.tilePair.number)
            return;

        // Example: number 10, current 8, and a tile of value 3 makes 11, which finishes the panel.
        this.tilePair.current += tile.TileValue;

        // Values arriving after the target is reached are ignored above, so the awakening
        // coroutine starts only once.
        if (this.tilePair.current >= this.tilePair.number)
        {
            this.uiCounterPanel.FinishPanelUI();
            StartCoroutine(this.AwakeAllExpandablePieces());
        }
    }

    void HandleOnUICounterPanelCreated(GameObject obj, UICounterPanel panel)
    {
        // Keeps only the panel created for this object, then unsubscribes so later panels are
        // ignored.
        if (obj == this.gameObject)
        {
            this.uiCounterPanel = panel;
            this.sendSpecificTileToUI = uiCounterPanel.GetSendSpecificTileToUI();
            UICounterPanelConfigurator.OnUICounterPanelCreated -= this.HandleOnUICounterPanelCreated;
        }
    }

    public override void InitComponent()
    {
        this.GetAllExpandablePieces();
        this.tilePair.current = 0;
        this.uICounterPanelConfigurator.InitComponent();
        SendSpecificTileToUI.OnSpecificTileLaunchedToUI += this.HandleOnSpecificTileLaunchedToUI;
        SendSpecificTileToUI.OnSpecificTileReachedUI += this.HandleOnSpecificTileReachedUI;
    }

    public void SetCurrentDestroyTiles(int tileNumber)
    {
        // Ignores values above the target and any call made before the panel exists.
        if (this.tilePair == null || this.uiCounterPanel == null || tileNumber > this.tilePair.number)
            return;

        this.tilePair.current = tileNumber;
        this.uiCounterPanel.SetCurrentDestroyTiles(tileNumber);
        if (this.tilePair.current >= this.tilePair.number)
        {
            this.uiCounterPanel.FinishPanelUI();
            StartCoroutine(this.AwakeAllExpandablePieces());
        }
    }

    void GetAllExpandablePieces()
    {
        BoardData boardData = Singleton<Match3Manager>.Instance.boardData;
        for (int i = 0; i < boardData.numRows; ++i)
        {
            for (int j = 0; j < boardData.numColumns; ++j)
            {
                if (boardData[i, j] != null && boardData[i, j] is ExpandableBoardPiece)
                {
                    // Expandable pieces start empty and are filled again in
                    // AwakeAllExpandablePieces.
                    boardData[i, j].IsEmpty = true;
                    this.expandablePieces.Add(boardData[i, j] as ExpandableBoardPiece);
                }
            }
        }
    }

    IEnumerator AwakeAllExpandablePieces()
    {
        // Incremented here and decremented at the end, so ShuffleBlock stays raised through the
        // delay and the awakening and is balanced afterwards.
        ++Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock;

        if (OnPreAwakeAllExpandableBoardPieces != null)
            OnPreAwakeAllExpandableBoardPieces(this.expandablePieces);

        yield return new WaitForSeconds(this.delayToExpand);

        foreach (ExpandableBoardPiece piece in this.expandablePieces)
        {
            piece.AwakeBoardPiece();
            piece.IsEmpty = false;
        }

        if (OnAwakeAllExpandableBoardPieces != null)
            OnAwakeAllExpandableBoardPieces(this.expandablePieces);

        // Borders are recalculated after the awakened pieces stop being empty.
        Match3BoardRenderer.LaunchEventBordersNeedRecalculation();

        --Singleton<Match3Manager>.Instance.boardShuffleController.ShuffleBlock;

        // Runs after ShuffleBlock is lowered, so the stability check sees the filled pieces.
        Singleton<Match3Manager>.Instance.logic.TryCheckStableBoard();
    }
}
