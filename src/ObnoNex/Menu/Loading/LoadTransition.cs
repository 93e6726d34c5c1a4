using UnityEngine;

namespace ObnoNex.Menu.Loading
{
	/// <summary>
	/// Contains all the mask description
	/// </summary>
	[System.Serializable]
	public class LoadTransition
	{
		public string description;

		public string trigger;

		public Texture alphaMask;

		public Vector2 initialMaskOffset;
	}
}
