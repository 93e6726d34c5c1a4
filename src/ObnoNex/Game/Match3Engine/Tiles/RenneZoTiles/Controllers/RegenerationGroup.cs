namespace ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers
{
	/// <summary>
	/// Tiles of typeToRegenerate come back, with layersToRegenerateWith layers, where they were
	/// destroyed once turnsBeforeRegenerating moves have passed.
	/// </summary>
	[System.Serializable]
	public class RegenerationGroup
	{
		[TileType]
		public int typeToRegenerate;
		public int layersToRegenerateWith = 1;
		public int turnsBeforeRegenerating = 1;
	}
}
