/*
 * A configurator component that exposes one tutorials JSON data object in the Inspector.
 */
using UnityEngine;
using Core.Json;


public class TutorialsConfigurator : AbstractConfigurator 
{
	[Space(5)]
	public TutorialsDataJson tutorials;
}
