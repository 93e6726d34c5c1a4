/*
 * Shows local and cloud save values side by side in a conflict pop-up. DataConflictPopupInfo
 * carries coins, last level and date for each side. The configurator reads it from the first
 * window parameter and writes each value into its text field, localizing levels through the
 * "level" key.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace ObnoNex.UI.PopUps
{
    public class DataConflictPopupInfo
    {
        public int localHardCoins;
        public int localLastLevel;
        public DateTime localDate;
        public int cloudHardCoins;
        public int cloudLastLevel;
        public DateTime cloudDate;
    }

    public class DataConflictPopupConfigurator : WindowViewConfigurator
    {
        #region CONSTS

        private const int INFO_INDEX = 0;
        private const string LOG_CLOUD = "LogCloud";

        #endregion

        #region PUBLIC VARS

        #region Inspector

        [Header("References")]
        public TextMeshProUGUI hardCoinLocalText;
        public Text levelLocalText;
        public Text dateLocalText;
        public TextMeshProUGUI hardCoinCloudText;
        public Text levelCloudText;
        public Text dateCloudText;

        #endregion

        #endregion

        #region PRIVATE VARS

        /// <summary>
        /// Read once in Awake from the debug controller for the LogCloud channel; it only controls
        /// the opening and closing log lines.
        /// </summary>
        private bool logCloud;

        #endregion

        #region Init

        void Awake()
        {
            logCloud = ElmeNex.Core.Utils.Singleton<DebugController>.Instance.ShowLogs(LOG_CLOUD);
        }

        #endregion

        #region WindowViewConfigurator implementation

        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
            if (logCloud)
            {
                Debug.Log("[DataConflictPopupConfigurator] Configure pop up");
            }

            // Without parameters the texts stay as they are. A first parameter that is not a
            // DataConflictPopupInfo returns before the closing log line.
            if (configuration == null || configuration.parameters == null)
            {
                return;
            }

            if (configuration.parameters.Count > 0)
            {
                var info = configuration.parameters[0] as DataConflictPopupInfo;
                if (info == null)
                {
                    return;
                }

                // Each text reference is optional: a null field is skipped and the others are
                // still filled.
                if (hardCoinLocalText != null)
                {
                    hardCoinLocalText.text = info.localHardCoins.ToString();
                }

                if (levelLocalText != null)
                {
                    levelLocalText.text = ElmeNex.Core.Utils.Singleton<AppManager.DordaTo>.Instance.localization.GetFormatted("level", info.localLastLevel);
                }
                
                if (dateLocalText != null)
                {
                    dateLocalText.text = GetFormatedDate(info.localDate);
                }

                if (hardCoinCloudText != null)
                {
                    hardCoinCloudText.text = info.cloudHardCoins.ToString();
                }
                
                if (levelCloudText != null)
                {
                    levelCloudText.text = ElmeNex.Core.Utils.Singleton<AppManager.DordaTo>.Instance.localization.GetFormatted("level", info.cloudLastLevel);
                }

                if (dateCloudText != null)
                {
                    dateCloudText.text = GetFormatedDate(info.cloudDate);
                }
            }

            if (logCloud)
            {
                Debug.Log("[DataConflictPopupConfigurator] Configured pop up");
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Uses DateTime.ToString with no format, so the output follows the current culture.
        /// </summary>
        public string GetFormatedDate(DateTime date)
        {
            return date.ToString();
        }

        #endregion
    }
}
