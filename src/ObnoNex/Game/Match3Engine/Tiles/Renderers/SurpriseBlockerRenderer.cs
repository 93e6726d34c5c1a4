using UnityEngine;

/// <summary>
/// The graphics of a surprise blocker (SurpriseBlockerTile): Init takes its layers and whether it holds a
/// surprise; one layer graphic shows per layer left, and the surprise graphic while it holds one.
/// </summary>
public class SurpriseBlockerRenderer : AbstractBlockerRenderer
{
	public GameObject[] layerGraphics = new GameObject[0];
	public GameObject surpriseGraphic;

	int layers;

	public override void Init(params object[] initParameters)
	{
		base.Init(initParameters);
		layers = (int)initParameters[0];
		if (surpriseGraphic != null)
		{
			surpriseGraphic.SetActive((bool)initParameters[1]);
		}
		ShowLayers();
	}

	public override void HitBlocker()
	{
		layers = Mathf.Max(0, layers - 1);
		ShowLayers();
	}

	public override void RegenBlocker()
	{
		layers++;
		ShowLayers();
	}

	public override void SilentChangeOfLayers(int newLayers)
	{
		layers = newLayers;
		ShowLayers();
	}

	void ShowLayers()
	{
		for (int i = 0; i < layerGraphics.Length; i++)
		{
			layerGraphics[i].SetActive(i < layers);
		}
	}
}
