/*
 * On Start, gives every child particle system, inactive ones included, the start colour stored
 * under colorKey for the parent DestroyEffect's destroy colour.
 */
using ElmeNex.Core.Utils;
using UnityEngine;

public class SWParticlesColorChanger : MonoBehaviour
{
	public string colorKey;

	private int effectColor;

	private ParticleSystem[] particles;
	private Color colorToSet;

	private void Start()
	{
		effectColor = transform.GetComponentInParent<DestroyEffect>().destroyColor;
		particles = transform.GetComponentsInChildren<ParticleSystem>(true);
		
		colorToSet = Singleton<Match3Manager>.Instance.colorsAsset.GetColorType(effectColor).GetColor(colorKey);

		foreach (var t in particles)
		{
			t.startColor = colorToSet;
		}
	}
	private void OnDestroy()
	{
	}
}
