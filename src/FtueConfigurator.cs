/*
 * AbstractConfigurator subclass exposing one serialized FTUEJson field in the inspector.
 */
using UnityEngine;
using Core.Json;
 

public class FtueConfigurator : AbstractConfigurator
{
	#region Atributes

	[Space(5)]
	public FTUEJson ftue;

	#endregion

}
