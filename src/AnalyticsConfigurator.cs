/*
 * Configurator component that shows an AnalyticsDataJson block in the inspector.
 */
using Core.Json;
using UnityEngine;
using ObnoNex.AppManager;

public class AnalyticsConfigurator : AbstractConfigurator
{

    [Space(5f)]
    public AnalyticsDataJson analytics;

}
