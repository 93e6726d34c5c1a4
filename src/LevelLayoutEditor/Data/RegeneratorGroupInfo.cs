/*
 * Holds one regeneration group's settings and copies them into a new RegenerationGroup;
 * LayersToRegenerate goes to layersToRegenerateWith.
 */
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public class RegeneratorGroupInfo
	{
		public int TypeToRegenerate       = 0;
		public int LayersToRegenerate     = 1;
		public int TurnsBeforeRegenerating = 1;
		
		public RegenerationGroup ToGameOject () {
			RegenerationGroup info = new RegenerationGroup();
			info.typeToRegenerate = TypeToRegenerate;
			info.layersToRegenerateWith = LayersToRegenerate;
			info.turnsBeforeRegenerating = TurnsBeforeRegenerating;
			return info;
		}
	}
}
