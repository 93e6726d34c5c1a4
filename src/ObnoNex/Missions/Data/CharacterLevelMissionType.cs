namespace ObnoNex.Missions.Data
{
	/// <summary>
	/// The kind of a character's level mission, read from the mission configuration.
	/// </summary>
	public enum CharacterLevelMissionType
	{
		NONE = 0,
		PROGRESS = 1,
		COLLECT = 2,
		EXPERT = 3,
	}
}
