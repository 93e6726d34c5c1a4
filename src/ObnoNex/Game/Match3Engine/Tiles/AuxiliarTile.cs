using System.Collections.Generic;

/// <summary>
/// A tile shown by a cage panel outside the grid, that targeting effects can aim at in place of
/// the panel.
/// </summary>
public class AuxiliarTile : AbstractTile
{
	public static List<AuxiliarTile> allAuxiliarTiles = new List<AuxiliarTile>();

	[System.NonSerialized] public IrregularCagePanel irregularPanel;
	[System.NonSerialized] public CagePanel panel;

	protected override void Awake()
	{
		base.Awake();
		allAuxiliarTiles.Add(this);
	}

	protected override void OnDestroy()
	{
		allAuxiliarTiles.Remove(this);
		base.OnDestroy();
	}
}
