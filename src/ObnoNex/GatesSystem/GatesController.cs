/*
 * Tracks timed "coreMemories" gates for each progression chapter and records the ones whose time
 * has passed. InitComponent must run first: it subscribes to the gate-opened popup event and
 * creates the dictionary and list that Update and the handler use. While a map is loaded, Update
 * checks every chapter once per timeToUpdate unscaled seconds and stores at most one expired gate
 * per chapter. Opening that gate through the popup removes the chapter's entry when its level
 * index matches. GetTimeToUnlockGate reports the seconds left until the earliest known gate.
 */
using ObnoNex.AppManager;
using ObnoNex.UI.Windows;
using ObnoNex.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ObnoNex.GatesSystem
{
    public class GatesController : MonoBehaviour
    {
        /// <summary>
        /// Keyed by chapter name; AddNewGateExpired ignores a chapter already present, so the first
        /// expired gate found stays until it is opened.
        /// </summary>
        public Dictionary<string, global::SaveGame.Slots.GateWithSkipSlot> gatesExpired = null;

        [Header("Settings")]
        public float timeToUpdate = 5f;

        private float timeCounter = 0;
        private int chaptersCounter;
        private int gatesCounter;
        private string[] progressionNames;
        /// <summary>
        /// Passed by ref to GetGatesFromChapter for each chapter in turn; GetTimeToUnlockGate reads
        /// whatever it holds after the last pass.
        /// </summary>
        private List<global::SaveGame.Slots.GateWithSkipSlot> gates;

        public void InitComponent()
        {
            HeroicMemoryInfoPopUpWindowView.OnGateOpened += HeroicMemoryInfoPopUpWindowView_OnGateOpened;

            gatesExpired = new Dictionary<string, global::SaveGame.Slots.GateWithSkipSlot>();
            timeCounter = 0;
            gates = new List<global::SaveGame.Slots.GateWithSkipSlot>();
        }

        private void OnDestroy()
        {
            HeroicMemoryInfoPopUpWindowView.OnGateOpened -= HeroicMemoryInfoPopUpWindowView_OnGateOpened;
        }

        private void HeroicMemoryInfoPopUpWindowView_OnGateOpened(string chapter, string progression, int levelIndex)
        {
            if (gatesExpired.ContainsKey(chapter))
            {
                if (gatesExpired[chapter].levelIndex == levelIndex)
                {
                    gatesExpired.Remove(chapter);
                }
                else
                {
                    Debug.LogError("A wrong gate was opened");
                }
            }
        }

        private void AddNewGateExpired(string chapter, global::SaveGame.Slots.GateWithSkipSlot gateExpired)
        {
            if (!gatesExpired.ContainsKey(chapter))
            {
                gatesExpired.Add(chapter, gateExpired);
            }
        }

        private void Update()
        {            
            // The counter does not advance while no map is loaded, so it resumes where it stopped.
            if (!DordaTo.Instance.sceneManager.IsMapLoaded) return;            

            // Unscaled time keeps a paused or slowed timescale from delaying the check.
            timeCounter += Time.unscaledDeltaTime;
            if (timeCounter >= timeToUpdate)
            {
                timeCounter = 0;
                progressionNames = DordaTo.Instance.memoryCard.progression.GetProgressionNames();
                chaptersCounter = progressionNames.Length;
                for (int i = 0; i < chaptersCounter; i++)
                {
                    if (DordaTo.Instance.memoryCard.progression.HasGates(progressionNames[i], "coreMemories"))
                    {
                        DordaTo.Instance
                                    .memoryCard.progression
                                    .GetGatesFromChapter(progressionNames[i], 
                                                         "coreMemories",
                                                         ref gates);
                        gatesCounter = gates.Count;
                        for (int j = 0; j < gatesCounter; j++)
                        {
                            if (gates[j].time < UnbiasedTime.Instance.Now())
                            {
                                AddNewGateExpired(progressionNames[i], gates[j]);
                                // Only the first passed gate in list order is recorded for a
                                // chapter in each pass.
                                break;
                            }
                        }
                    }
                }
            }
        }

        public int GetTimeToUnlockGate()
        {
            int diffSeconds = 0;

            var gatesToProcess = new List<global::SaveGame.Slots.GateWithSkipSlot>();
            gatesToProcess.AddRange(gates);
            // A gate can be in both sources, but duplicates do not change which one sorts first.
            gatesToProcess.AddRange(gatesExpired.Select(gateWithSkipSlot => gateWithSkipSlot.Value));

            gatesToProcess = gatesToProcess.OrderBy(c => c.time).ToList();

            if (gatesToProcess.Count > 0)
            {
                // Compare time from gates in slot with current time
                DateTime timeStamp = gatesToProcess[0].time;
                diffSeconds = Convert.ToInt32((timeStamp - UnbiasedTime.Instance.Now()).TotalSeconds);

                // An earliest gate already past gives zero or less, which is replaced by 300; e.g.
                // a gate 12 seconds overdue gives -12, then 300. With no gates the result stays 0.
                if (diffSeconds <= 0)
                {
                    diffSeconds = 300;
                }
            }

            return diffSeconds;
        }

    }
}
