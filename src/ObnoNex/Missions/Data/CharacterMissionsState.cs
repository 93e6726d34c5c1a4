namespace ObnoNex.Missions.Data
{
	/// <summary>
	/// How a character shows in the droid bay and the album: NONE is not met yet (shown as unknown),
	/// LOCKED is met but its missions are not active, UNLOCKED has its missions running.
	/// </summary>
	public enum CharacterMissionsState
	{
		NONE = 0,
		LOCKED = 1,
		UNLOCKED = 2,
	}
}
