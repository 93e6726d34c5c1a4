/*
 * Collects the Fabric audio components on this object and its children under one asset name.
 */
using UnityEngine;
using System.Collections.Generic;
using Fabric;

public class FabricAudioAsset : MonoBehaviour {

	public string assetName;

	/// <summary>
	/// Adds the component on this object first, then everything found by GetComponentsInChildren.
	/// The result is never null, only possibly empty.
	/// </summary>
	public List<Fabric.Component> GetAudioComponents()
	{
		List<Fabric.Component> components = new List<Fabric.Component>();

		Fabric.Component selfComponent = GetComponent<Fabric.Component>();
		if (selfComponent != null)
			components.Add(selfComponent);

		Fabric.Component[] childComponents = GetComponentsInChildren<Fabric.Component>();
		if (childComponents != null && childComponents.Length > 0)
			components.AddRange(childComponents);

		return components;
	}
}
