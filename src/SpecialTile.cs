using UnityEngine;

public class SpecialTile : AbstractTile {
	
	public int variant = 1;
	
	public SpecialTile() : base() {
	}
	
	protected override void Awake() {
		base.Awake();
		//we add this tiletype as spawnearable so it can be used as a valid target rule
		RuleEntry.TileSpawnType.Add(tileType);
	}
	
}
