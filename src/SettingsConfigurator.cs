/*
 * A configurator component that exposes one settings JSON data object in the Inspector.
 */
using UnityEngine;
using Core.Json;


public class SettingsConfigurator : AbstractConfigurator
{
	[Space(5)]
	public SettingsDataJson settings;
}
