/*
 * AbstractConfigurator subclass exposing one serialized ItemsDataJson field in the inspector.
 */
using UnityEngine;
using Core.Json;

 
public class ItemsConfigurator : AbstractConfigurator
{
	#region Atributes

	[Space(5)]
	public ItemsDataJson items;

	#endregion

}
