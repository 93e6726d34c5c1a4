/*
 * Serializable Swrve settings with separate development and production game IDs, API keys and
 * platform configs, plus enable and push switches.
 */
using System;
using UnityEngine;
using Swrve;

[Serializable]
public class AnalyticsSwrveConfig
{
    //Plaform config static
    public SwrveConfig platformConfig = null;
    public SwrveConfig production_platformConfig = null;

    [Header("Development")]
    public bool enabled = true;

    public int gameId = -1;
    public string apiKey = string.Empty;

    [Header("Production")]
    public int production_gameId = -1;
    public string production_apiKey = string.Empty;

	public bool pushNotifications = true;
}
