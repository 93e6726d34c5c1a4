/*
 * Holds the serialized settings of one memory: its text, localization key, planet, droid, prefab,
 * audio and bundle names, and lock materials. Locked reads the lock state by memoryName through
 * the DordaTo singleton. A chapter configured as coming soon always reports locked; otherwise the
 * answer comes from the player's "coreMemories" progression.
 */
using UnityEngine;

using ElmeNex.Core.Utils;
using ObnoNex.AppManager;

namespace ObnoNex.DroidBay
{
    [System.Serializable]
    public class DroidMemoryData
    {
        public string   memoryName;
        public string   memoryDescription;
        public string   memoryLocalizationKey;

        public GameObject  memoryPlanet;
        public Droid memoryDroid;

        public GameObject pathInfoPrefab;
        public string musicAudioEvent;
        public string droidName;
        public string droidPowerUp;
        public string[] bundlesNeeded;
        public string[] soundsNeededInMap;
        public string[] soundsNeededInGame;
        //Information of the planet about if it is lockecd or unlocked.
        private bool  locked=false;

		public Material unlockedMaterial;
		public Material lockedMaterial;
		/// <summary>
		/// Reading this getter can write to the memory card, because the first read for an unknown
		/// memory adds locked progression for it.
		/// </summary>
		public bool Locked
		{
			get {
                // Checked first, so a coming-soon chapter reports locked without creating any
                // saved progression.
                if (Singleton<DordaTo>.Instance.configuration.progression.GetChapterInfo(this.memoryName).isComingSoon) 
                {
                    return true;
                }
                
                // Check if level exists in the player progress. If not, create the memory and lock it by default
                if (!Singleton<DordaTo>.Instance.memoryCard.progression.ExistProgression(this.memoryName, "coreMemories"))
                {
                    Singleton<DordaTo>.Instance.memoryCard.progression.AddProgression(this.memoryName, "coreMemories");
                    Singleton<DordaTo>.Instance.memoryCard.progression.LockProgression(this.memoryName, "coreMemories", true);
                }

                return Singleton<DordaTo>.Instance.memoryCard.progression.IsLockedProgression(this.memoryName, "coreMemories");
            }
		}
    }
}
