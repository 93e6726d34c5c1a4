using UnityEngine;

/// <summary>
/// The portrait screen shapes (width:height) the layouts are tuned for, in the order of the per-shape
/// configurations (AspectRatioData holds eight), and the one nearest to the screen.
/// </summary>
public static class CustomAspectRatio
{
	public enum Type
	{
		Ratio3x4,
		Ratio2x3,
		Ratio10x16,
		Ratio3x5,
		Ratio9x16,
		Ratio9x18,
		Ratio9x19_5,
		Ratio9x21,
	}

	static readonly float[] ratios = { 3f / 4f, 2f / 3f, 10f / 16f, 3f / 5f, 9f / 16f, 9f / 18f, 9f / 19.5f, 9f / 21f };

	public static Type GetCurrent()
	{
		float ratio = (float)Mathf.Min(Screen.width, Screen.height) / Mathf.Max(Screen.width, Screen.height);
		int nearest = 0;
		for (int i = 1; i < ratios.Length; i++)
		{
			if (Mathf.Abs(ratios[i] - ratio) < Mathf.Abs(ratios[nearest] - ratio))
			{
				nearest = i;
			}
		}
		return (Type)nearest;
	}
}
