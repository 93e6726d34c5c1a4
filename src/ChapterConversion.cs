/// <summary>
/// Converts a game level to a level number for one chapter, using a serializable table of pairs.
/// </summary>
[System.Serializable]
public class ChapterConversion
{
    public string chapterName;
    public string mapId;
    public LevelConversion[] levelsConversion;

    /// <summary>
    /// Scans in order and returns the first match's convertedLevel, so the earliest duplicate wins.
    /// It returns -1 for a null table, an empty table or no match.
    /// </summary>
    public int GetLevelConversion(int gameLevel)
    {
        if(levelsConversion == null || levelsConversion.Length == 0)
        {
            return -1;
        }

        for (int i = 0; i < levelsConversion.Length; i++)
        {
            if(levelsConversion[i].gameLevel == gameLevel)
            {
                return levelsConversion[i].convertedLevel;
            }
        }

        return -1;
    }
}

[System.Serializable]
public class LevelConversion
{
    public int gameLevel;
    public int convertedLevel;
}
