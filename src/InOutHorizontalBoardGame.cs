/*
 * Slides the active board in from the right when it is shown and out to the left when it is
 * hidden, but only for levels flagged isHorizontalInOut; RenderCameraFade handles the other
 * levels.
 */
using UnityEngine;
using ElmeNex.Core.Utils;
using ObnoNex.blackBoard;
using DG.Tweening;

public class InOutHorizontalBoardGame : MonoBehaviour
{
    public Ease ease;

    private void Awake()
    {
        Match3Logic.OnShowBoard += Match3Logic_OnShowBoard;
        Match3Logic.OnHideBoard += Match3Logic_OnHideBoard;
    }

    private void OnDestroy()
    {
        Match3Logic.OnShowBoard -= Match3Logic_OnShowBoard;
        Match3Logic.OnHideBoard -= Match3Logic_OnHideBoard;
    }

    private void Update()
    {
    }

    private void Match3Logic_OnShowBoard(float delayedTime, float durationTime)
    {
        if (!BlackBoard.Instance.Level.isHorizontalInOut)
            return;

        var boardTransform = Singleton<Match3Manager>.Instance.ActiveBoard.transform;
        // The board starts at x 15 and tweens to 0 over durationTime with the configurable ease.
        boardTransform.localPosition = new Vector3(15f, 0f);
        boardTransform.DOLocalMoveX(0, durationTime).SetEase(ease);
    }

    private void Match3Logic_OnHideBoard(float delayedTime, float durationTime)
    {
        if (!BlackBoard.Instance.Level.isHorizontalInOut)
            return;

        var boardTransform = Singleton<Match3Manager>.Instance.ActiveBoard.transform;
        // The board exits to x -15 with a fixed InCubic ease, not the ease field.
        boardTransform.DOLocalMoveX(-15f, durationTime).SetEase(Ease.InCubic);
    }
}
