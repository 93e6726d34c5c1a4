/*
 * A configurator component that exposes one store JSON data object in the Inspector.
 */
using UnityEngine;
using Core.Json;


public class StoreConfigurator : AbstractConfigurator 
{
	[Space(5)]
	public StoreDataJson store;
}
