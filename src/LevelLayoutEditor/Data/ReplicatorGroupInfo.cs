/*
 * Holds one replication group's settings and copies each field, unchanged, into a newly created
 * ReplicationGroup.
 */
using ObnoNex.Game.Match3Engine.Tiles.RenneZoTiles.Controllers;

namespace LevelLayoutEditor.Data
{
	[System.Serializable]
	public class ReplicatorGroupInfo
	{
		public int TypeToReplicate       = 0;
		public int LayersToReplicateWith = 1;
		public int TurnsBeforeReplicating = 1;
		
		public ReplicationGroup ToGameOject () {
			ReplicationGroup info = new ReplicationGroup();
			info.typeToReplicate = TypeToReplicate;
			info.layersToReplicateWith = LayersToReplicateWith;
			info.turnsBeforeReplicating = TurnsBeforeReplicating;
			return info;
		}
	}
}
