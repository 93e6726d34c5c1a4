/*
 * Hand tutorial step that points at the level's goal frame. PlayTutorial starts a coroutine that
 * waits until the game UI panel has been shown, which the handler subscribed in Awake records, and
 * only then runs the base hand tutorial. The hand target is the goal frame's world position plus
 * handOffset, converted to viewport space with the UI camera.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using System.Collections;
using UnityEngine;

public class UIGoalTutorialItem : UIHandTutorialItem
{
    #region Public members
    public Vector2 handOffset;
    #endregion

    #region Private members
    private bool showingGameUIPanel;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();
        // Subscribed in Awake, before PlayTutorial can run, so a panel shown after this point is
        // not missed; OnDestroy removes the handler.
        GameUiController.OnGameUIPanelShowed += HandleOnGameUIPanelShowed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameUiController.OnGameUIPanelShowed -= HandleOnGameUIPanelShowed;
    }

    public override void PlayTutorial()
    {
        StartCoroutine(LogicChain());
    }

    protected override Vector3 GetTargetViewportPosition()
    {
        Vector3 goalPosition = Vector3.zero;

        Camera cam = Singleton<SWGame>.Instance.UI.uiCamera;

        GameObject goalFrameGameObject = Singleton<SWGame>.Instance.UI.GetAppliedGoalFrameParent();
        // With no applied goal frame, the hand goes to the viewport origin.
        if (goalFrameGameObject == null)
            return goalPosition;

        Vector3 objectivePosition = GetObjectivePosition(goalFrameGameObject);
        // The offset is in world units, and z is left unchanged.
        Vector3 actionWorldPosition = new Vector3(objectivePosition.x + handOffset.x, objectivePosition.y + handOffset.y, objectivePosition.z);
        Vector3 goalScreenPosition = cam.WorldToViewportPoint(actionWorldPosition);

        return goalScreenPosition;
    }
    #endregion

    #region Chaining methods
    private IEnumerator LogicChain()
    {
        // Wait until the game panel is showed
        while (!showingGameUIPanel)
        {
            yield return null;
        }


        UICommands();
    }
    #endregion

    #region Event handlers
    private void HandleOnGameUIPanelShowed()
    {
        showingGameUIPanel = true;
    }
    #endregion

    #region Service methods
    private Vector3 GetObjectivePosition(GameObject goalFrameGameObject)
    {
        Vector3 goalPosition = Vector3.zero;

        if (goalFrameGameObject == null)
            return goalPosition;

        // Searches child objects too, and falls back to the origin when no GoalFrame exists.
        GoalFrame goalFrame = goalFrameGameObject.GetComponentInChildren<GoalFrame>();

        if (goalFrame == null)
            return goalPosition;

        return goalFrame.transform.position;
    }
    #endregion

    #region Command methods
    private void UICommands()
    {
        base.PlayTutorial();
    }
    #endregion

}
