/*
 * Serializable holders for analytics save data: level counters, per-level tier records as key and
 * difficulty pairs, step timing strings, and first-time flow counters kept as action key and count
 * pairs. The AnalyticsSlot constructor zeroes every counter and creates every list, so a fresh
 * slot can be appended to without null checks. Each pair type keeps a parameterless constructor,
 * and its two-argument constructor chains to it, so serializers that need one can still create
 * instances.
 */
using System.Collections.Generic;
using System;

namespace SaveGame.Slots {
    [System.Serializable]
    public class AnalyticsSlot {
        public int lastLevelPlaying;
        public int maxLevelPlaying;
        public int overallTierTally;
        public int consecutiveFailCount;
        public List<LevelTierSlot> levelPlayingTierSlots;
        public List<LevelTierSlot> levelWinTierSlots;
        public List<string> levelsStepTiming;

        public bool ftueFinished;
        public List<ActionTimesSlot> ftueLevelButtonsTimes;
        public List<ActionTimesSlot> ftuePlayButtonsTimes;
        public int ftueNextStep;

        public AnalyticsSlot ()
        {
            lastLevelPlaying = 0;
            maxLevelPlaying = 0;
            overallTierTally = 0;
            consecutiveFailCount = 0;
            levelPlayingTierSlots = new List<LevelTierSlot>();
            levelWinTierSlots = new List<LevelTierSlot>();
            levelsStepTiming = new List<string>();
            ftueFinished = false;
            ftueLevelButtonsTimes = new List<ActionTimesSlot>();
            ftuePlayButtonsTimes = new List<ActionTimesSlot>();
            ftueNextStep = 0;
        }
    }

	[System.Serializable]
    public class LevelTierSlot {
        public string levelTierKey;
        public int difficulty;

        public LevelTierSlot(){ }

        public LevelTierSlot (string levelTierKey, int difficulty) :this ()
        {
        	this.levelTierKey = levelTierKey;
        	this.difficulty = difficulty;
        }
    }

	[System.Serializable]
    public class ActionTimesSlot {
    	public string actionKey;
    	public int times;

    	public ActionTimesSlot(){ }

    	public ActionTimesSlot (string actionKey, int times) : this ()
    	{
    		this.actionKey = actionKey;
    		this.times = times;
    	}
    }
}
