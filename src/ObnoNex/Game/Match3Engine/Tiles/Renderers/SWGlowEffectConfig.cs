using UnityEngine;

/// <summary>
/// How a glow of one type is drawn: material, scale and sorting.
/// </summary>
[System.Serializable]
public class SWGlowEffectConfig
{
	public SWGlowEffectType type;
	public Material material;
	public Vector3 localScale = Vector3.one;
	public string sortingLayerName;
	public int sortingOrder;
}
