/*
 * Hands the map flow manager its ordered list of flow actions for entering the map, and keeps a
 * queue of custom actions that rejects duplicates.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ObnoNex.Maps.CustomActionEnterMapListener;

public class FlowManagerController : MonoBehaviour
{
    public FlowManager mapFlowManager;

    public List<CustomActionEnterMap> QueuedCustomActions { get; private set; }

    public void InitComponent()
    {
        // The order of this list is the order of the steps. The three show actions built with
        // typeof(EndPoint) report EndPoint as the action to run when they complete, and the two
        // built with PathAndMapSync share that group.
        mapFlowManager.Init(
            new List<FlowAction>
            {
                new ShowMissionsButton(),
                new UpdateLastPlayedLevelButton(),
                new ShowRewards(),
                new ShowRate(),
                new UnlockNextLevelButton(),
                new AnimatePathDrawer("PathAndMapSync"),
                new MoveMap("PathAndMapSync"),
                new MapAnimation(),
                new ShowComingSoon(null, typeof(EndPoint)),
                new ShowNextPlanet(null, typeof(EndPoint)),
                new ShowMissions(null, typeof(EndPoint)),
                new ShowMapPromotionInterstitial(),
                new ShowNextLevelInfo(),
                new EndPoint()
            });

        // The list is created here, so AddCustomAction and ClearQueuedCustomActions need
        // InitComponent to have run.
        QueuedCustomActions = new List<CustomActionEnterMap>();
    }

    public void AddCustomAction(CustomActionEnterMap customAction)
    {
        // Duplicates are found with Contains, which uses the type's equality, and are skipped with
        // a warning.
        if (QueuedCustomActions.Contains(customAction))
        {
            Debug.LogWarning("Custom action: " + customAction.custom_action_key + " already in queue. Skipping.");
        }
        else
        {
            QueuedCustomActions.Add(customAction);
        }
    }

    internal void ClearQueuedCustomActions()
    {
        QueuedCustomActions.Clear();
    }
}
