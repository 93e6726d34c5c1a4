/*
 * Read-only access to the game and progression FTUE tweak lists held in FTUEJson.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Core.Json.Areas
{
    public class FTUE
    {
        private FTUEJson ftueJson;

        public FTUE(FTUEJson ftueJson)
        {
            this.ftueJson = ftueJson;
        }

        /// <summary>
        /// Returns the list stored in the JSON object, so callers that change it change the shared
        /// data.
        /// </summary>
        public List<FTUEGameTweak> GetGameFTUETweaks()
        {
            return ftueJson.ftueGameTweaks;
        }

        public List<FTUEProgressionTweak> GetProgressionFTUETweaks()
        {
            return ftueJson.ftueProgressionTweaks;
        }
    }

}
