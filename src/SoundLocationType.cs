/// <summary>
/// Where the player is, which decides the set of sound assets to keep loaded (a map's or a level's).
/// </summary>
public enum SoundLocationType
{
	MAP,
	GAME
}
