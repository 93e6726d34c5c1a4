/*
 * Display data for one goal: text, a title key and an icon, plus parallel per-slot arrays for
 * quantity, thumbnail, color and whether the color applies. The parameterless constructor makes
 * one slot; the length constructor makes length slots, and zero is allowed.
 */
using UnityEngine;


namespace Core.Json.Levels.WinConditionsSerializer
{
	public class WinConditionData
	{
		public string text;
		public string title;
		public string icon;
		public int[] quantity;
		public Sprite[] thumbnails;
		public int[] color;
		public bool[] hasColor;
		public bool showQuantity;

		public WinConditionData()
		{
			text = string.Empty;
			title = string.Empty;
			icon = string.Empty;
			quantity = new int[1];
			thumbnails = new Sprite[1];
			color = new int[1];
			hasColor = new bool[1];
		}

		public WinConditionData(int length) : this()
		{
			quantity = new int[length];
			thumbnails = new Sprite[length];
			hasColor = new bool[length];
			color = new int[length];
		}
	}
}
