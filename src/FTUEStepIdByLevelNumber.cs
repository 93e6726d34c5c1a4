/*
 * Serializable pair of a level number and a count, defaulting to one.
 */
using System;

[Serializable]
public class FTUEStepIdByLevelNumber {
    public int levelNumber;
    public int times = 1;
}
