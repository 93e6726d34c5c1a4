/*
 * A configurator component that exposes one missions JSON data object in the Inspector.
 */
using UnityEngine;
using Core.Json;


public class MissionsConfigurator : AbstractConfigurator 
{
	[Space(5)]
	public MissionsDataJson missions;
}
