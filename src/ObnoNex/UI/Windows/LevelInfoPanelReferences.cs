/*
 * Serializable set of scene references for one level-info panel: an id, its root object, two level
 * labels, the goals wrapper and reward containers.
 */
namespace ObnoNex.UI.Windows
{
    using ElmeNex.Core.Utils;
    using System;
    using UnityEngine;
    using ObnoNex.Maps;
    using ObnoNex.AppManager;
    using ObnoNex.UI.Planet;

    [Serializable]
    public class LevelInfoPanelReferences
    {
        public string id;

        public GameObject panelGO;

        public TMPro.TextMeshProUGUI levelLabel;

        public UnityEngine.UI.Text levelLabelNonRomanic;

        public TargetGoalUIWrapper goalsWrapper;

        public LevelInfoRewardContainer[] rewardContainers;
    }
}
