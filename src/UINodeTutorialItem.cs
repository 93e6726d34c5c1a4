/*
 * Hand tutorial step that points at a level node on the map. The inspector node number is
 * one-based, and the hand target is the node's position raised by offsetY, in map camera viewport
 * space. Once the tutorial popup is shown, that node and map input are unlocked and the camera is
 * locked.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Maps;
using ObnoNex.Maps.Bases.Abstract;
using ObnoNex.UI.PopUps;
using UnityEngine;

public class UINodeTutorialItem : UIHandTutorialItem
{
    #region Public members
    public int nodeNum;
    #endregion

    #region Private members
    private int nodeLevelIndex;
    /// <summary>
    /// World units added to the node's y position.
    /// </summary>
    public float offsetY = 0.5f;
    #endregion

    #region Base logic methods
    protected override void Awake()
    {
        base.Awake();
        // nodeNum 3 gives index 2, which is used both to find the node and to unlock it.
        nodeLevelIndex = nodeNum - 1;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Singleton<WindowManager>.IsInstanceValid)
            Singleton<WindowManager>.Instance.OnWindowShown -= HandleOnWindowShown;
    }

    public override void PlayTutorial()
    {
        base.PlayTutorial();
        Singleton<WindowManager>.Instance.OnWindowShown += HandleOnWindowShown;
    }

    protected override Vector3 GetTargetViewportPosition()
    {
        Vector3 levelNodeObjectPosition = Vector3.zero;

        Camera cam = MapFSM.Instance.cameraMap;

        AbstractLevelButton levelNodeObject = MapFSM.Instance.pathDrawer.GetBaseFromLevelIndex(nodeLevelIndex);
        // An unknown index gives the viewport origin.
        if (levelNodeObject == null)
            return levelNodeObjectPosition;

        Vector3 position = levelNodeObject.transform.position;
        Vector3 actionWorldPosition = new Vector3(position.x, position.y + offsetY, position.z);
        Vector3 appeareanceScreenPosition = cam.WorldToViewportPoint(actionWorldPosition);

        return appeareanceScreenPosition;
    }
    #endregion

    #region Event handlers
    private void HandleOnWindowShown(Window window)
    {
        if (window.WindowId == tutorialPopUpId)
        {
            // Unsubscribes before unlocking, so the unlock runs once per play.
            if (Singleton<WindowManager>.IsInstanceValid)
                Singleton<WindowManager>.Instance.OnWindowShown -= HandleOnWindowShown;

            TutorialMapController.Instance.UnlockNode(nodeLevelIndex);
            TutorialMapController.Instance.UnlockInputMap();
            TutorialMapController.Instance.LockCamera(true);
        }
    }
    #endregion
}
