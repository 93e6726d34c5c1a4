using UnityEngine;

/// <summary>
/// The copy of a tile caught by a Dianoga tentacle: it sinks with the tentacle and ends at
/// endedScale when the tentacle stops sinking.
/// </summary>
public class DianogaGraphicFakeTile : AbstractGraphicFakeTile
{
	public Vector3 endedScale = Vector3.zero;

	public void SetAsEndedScale()
	{
		transform.localScale = endedScale;
		EndFakeTile();
	}
}
