/*
 * Hand tutorial step that points at the mission tile indicator held by the missions manager,
 * offset by handOffset in world units and converted to viewport space with the game UI camera.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.UI;
using UnityEngine;

public class UIHighlightMissionTileIndicatorTutorialItem : UIHandTutorialItem
{
    #region Public members
    public Vector2 handOffset;
    #endregion

    #region Service methods
    protected override Vector3 GetTargetViewportPosition()
    {
        Vector3 goalPosition = Vector3.zero;

        Camera cam = Singleton<SWGame>.Instance.UI.uiCamera;

        MissionTileIndicator missionTileIndicator = Singleton<DordaTo>.Instance.missionsManager.GetMissionTileIndicator();
        GameObject missionTileIndicatorGO = missionTileIndicator.gameObject;

        // Falls back to the viewport origin when the indicator's object is missing.
        if (missionTileIndicatorGO == null)
            return goalPosition;

        Vector3 position = missionTileIndicatorGO.transform.position;
        Vector3 actionWorldPosition = new Vector3(position.x + handOffset.x, position.y + handOffset.y, position.z);
        Vector3 goalScreenPosition = cam.WorldToViewportPoint(actionWorldPosition);

        return goalScreenPosition;
    }
    #endregion
}
