/*
 * A configurator component that exposes one progression JSON data object in the Inspector.
 */
using UnityEngine;
using Core.Json;


public class ProgressionConfigurator : AbstractConfigurator 
{
	[Space(5)]
	public ProgressionDataJson progression;
}
