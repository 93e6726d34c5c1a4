/*
 * AbstractConfigurator subclass exposing one serialized InitialDataJson field in the inspector.
 */
using UnityEngine;
using Core.Json;

 
public class InitialDataConfigurator : AbstractConfigurator
{
	#region Atributes

	[Space(5)]
	public InitialDataJson initialData; 

	#endregion

}
