/*
 * Pairs each NeighbourMatchesListener with the layer of the panel that added it, shared by all
 * cage panels. Entries are compared by game object, so listeners from different panels on one tile
 * or piece share a site. A panel acts on that site only if its layer is at least every layer
 * registered there.
 */
using UnityEngine;
using System.Collections.Generic;

public class ListenersCollection
{
	public class ListenersAndLayers
	{
		public NeighbourMatchesListener listener;
		public int layer;

		public ListenersAndLayers (NeighbourMatchesListener _listener, int _layer)
		{
			listener = _listener;
			layer = _layer;
		}
	}
	
	public List<ListenersAndLayers> listenersAndLayers;
	
	public ListenersCollection ()
	{
		listenersAndLayers = new List<ListenersAndLayers>();
	}
	
	public void Add (NeighbourMatchesListener _listener, int _layer)
	{
		listenersAndLayers.Add (new ListenersAndLayers(_listener, _layer));
	}
	
	public void Remove (NeighbourMatchesListener _listener)
	{
		foreach (ListenersAndLayers index in listenersAndLayers) {
			// Matches by game object and removes the first such entry only.
			if (index.listener != null && _listener.gameObject == index.listener.gameObject) {
				listenersAndLayers.Remove (index);
				break;			
			}	
		}		
	}
	
	/// <summary>
	/// Returns false for null input or an unregistered site. With layers 0 and 2 on one tile, layer
	/// 1 hits the entry with layer 2 and returns false, while layer 2 returns true.
	/// </summary>
	public bool EvaluateIsValidListener (NeighbourMatchesListener _listener, int _layer)
	{
		bool validListener = false;
		
		if (_listener == null || _listener.gameObject == null || listenersAndLayers == null)
			return validListener;
		
		foreach (ListenersAndLayers index in listenersAndLayers) {

			if (index == null || index.listener == null || index.listener.gameObject == null)
				continue;
		
			if (_listener.gameObject == index.listener.gameObject) {
				if (_layer >= index.layer)
					validListener = true;
				else {
					validListener = false;
					break;
				}
			}
		}
		
		return validListener;
	}	
}
