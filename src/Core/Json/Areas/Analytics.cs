/*
 * Thin access layer over AnalyticsDataJson that reads and replaces its FTUE configuration.
 */
using UnityEngine;
using System;

namespace Core.Json.Areas
{
    public class Analytics
    {
        private AnalyticsDataJson data;

        public Analytics(AnalyticsDataJson data)
        {
            this.data = data;
        }

        public FTUEConfig GetFTUEConfig()
        {
            return data.ftueConfig;
        }

        /// <summary>
        /// Replaces the stored config on the shared data object, then logs the new ftueVersion.
        /// </summary>
        public void SetFTUEConfig(FTUEConfig ftueConfig)
        {
            data.ftueConfig = ftueConfig;
            Debug.Log("FTUE Config Updated to Version " + ftueConfig.ftueVersion, Color.green);
        }
    }
}
