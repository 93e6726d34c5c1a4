/*
 * Component that tags its GameObject with one Edge value, Entry or Exit, chosen in the inspector.
 */
using UnityEngine;

public class AuxiliarNodeForCharacters : MonoBehaviour {

	public enum Edge
		{
			Entry,
			Exit}

	;

	public Edge edge;
}
