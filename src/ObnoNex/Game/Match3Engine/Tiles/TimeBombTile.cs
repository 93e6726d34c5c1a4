/// <summary>
/// The bomb a bomb leaves behind when it explodes: it explodes a second time and leaves nothing.
/// </summary>
public class TimeBombTile : BombTile
{
	protected override void Awake()
	{
		base.Awake();
		spawnTimeBomb = false;
	}
}
