/*
 * Reports a player's progress through an ordered list of first-time-user steps to an analytics
 * controller, and saves how far they got. Configure stores the ordered ids and reads the saved
 * next-step index. It then creates a child prefab from Resources for each remaining step and
 * collects custom step names from their sender components. Send runs a coroutine that waits for
 * Configure and normalizes the id. It reports that step with every earlier pending step, saves the
 * new index, destroys pending instances up to it, and reports the end once none remain.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FTUEAnalyticsController : MonoBehaviour {

    private const string LAUNCHERS_PATH = "FTUEItems";

    /// <summary>
    /// Set only at the end of Configure; ManageFTUEStep polls it once per frame, so Send calls made
    /// earlier are held until then.
    /// </summary>
    private bool ready;

    private AnalyticsWrapperController analyticsController;

    /// <summary>
    /// A step's position in this array is the step number reported to analytics, separate from its
    /// position in stepsIntances.
    /// </summary>
    private string[] stepIds;

    /// <summary>
    /// Pending step instances in configured order, without ids that had no prefab; the head is cut
    /// off as steps are reached.
    /// </summary>
    private List<GameObject> stepsIntances = new List<GameObject>();
    /// <summary>
    /// Keyed by the upper-cased prefab name; only non-empty custom names are stored.
    /// </summary>
    private Dictionary<string, string> stepsCustomNamesByStepId = new Dictionary<string, string>();

    public void Configure(AnalyticsWrapperController analyticsController, string[] ftueSteps) {
        this.analyticsController = analyticsController;
        this.stepIds = ftueSteps;
        this.GenerateSteps(ftueSteps);
        this.ready = true;
    }



    public void Send(string ftueStepId) {
        this.StartCoroutine(this.ManageFTUEStep(ftueStepId));
    }

    private void GenerateSteps(string[] ftueSteps) {
        if (ftueSteps == null) {
            return;
        }

        this.stepsIntances.Clear();
        // Saved index of the first unreached step; e.g. with 10 ids and a saved 4, only ids 4 to 9
        // get instances, and a saved value of 10 or more creates none.
        int stepsLeft = this.GetNextStep();

        if (stepsLeft < ftueSteps.Length) {
            for (int iii = stepsLeft; iii < ftueSteps.Length; iii++) {
                this.GenerateStep(ftueSteps[iii]);
            }
        }
    }

    private void GenerateStep(string ftueStepId) {
        if (string.IsNullOrEmpty(ftueStepId)) {
            return;
        }

        string prefabPath = LAUNCHERS_PATH + "/" + ftueStepId;
        GameObject stepPrefab = Resources.Load<GameObject>(prefabPath);
        if (stepPrefab != null) {
            GameObject go = GameObject.Instantiate<GameObject>(stepPrefab);
            // Instantiate appends "(Clone)" to the name; restoring the prefab name keeps it
            // comparable to the ids in GetCurrentStepIndex.
            go.name = stepPrefab.name;
            go.transform.SetParent(this.transform);

            this.stepsIntances.Add(go);

            // The custom name is read from the prefab, not from the new instance.
            this.SaveCustomStepName(stepPrefab);
        }
    }

    private void SaveCustomStepName(GameObject stepGO) {

        string stepName = stepGO.name.ToUpper();
        // The first non-empty custom name stored for a name is kept; later prefabs with the same
        // name do not replace it.
        if (!this.stepsCustomNamesByStepId.ContainsKey(stepName)) {
            string customStepName = this.GetCustomStepNameFromGameObject(stepGO);
            if (!string.IsNullOrEmpty(customStepName)) {
                this.stepsCustomNamesByStepId.Add(stepName, customStepName);
            }
        }
    }

    private string GetCustomStepNameFromGameObject(GameObject stepGameObject) {
        AbstractFTUEAnalyticsEventSender sender = stepGameObject.GetComponent<AbstractFTUEAnalyticsEventSender>();
        if (sender == null) {
            return null;
        }
        return sender.stepName;
    }

    private string GetStepNameFromStepId(string stepId) {

        string stepName;
        // A missing key leaves stepName null, so the id itself is returned as the name.
        this.stepsCustomNamesByStepId.TryGetValue(stepId, out stepName);

        if (string.IsNullOrEmpty(stepName)) {
            return stepId;
        }

        return stepName;
    }

    private int GetNextStep() {
        return ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.analytics.FtueNextStep;
    }

    private void SaveNextStep(int stepOrder) {
        ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.memoryCard.analytics.FtueNextStep = stepOrder;
        ElmeNex.Core.Utils.Singleton<ObnoNex.AppManager.DordaTo>.Instance.SaveGame();
    }



    private IEnumerator ManageFTUEStep(string stepId) {
        if (string.IsNullOrEmpty(stepId)) {
            yield break;
        }

        // clear step Id
        stepId = this.GetClearStepId(stepId);

        while (!this.ready) {
            yield return null;
        }

        this.ManageFTUEStart(stepId);

        // Earlier pending steps are reported first, so skipped steps still reach analytics, in
        // configured order, before the reached one.
        this.SendPreviousFTUEStepsIds(stepId);
        this.SendSingleFTUEStepId(stepId);

        int origStepIndex = this.GetOriginalStepIndex(stepId);
        // Stores the position after the reached step; e.g. reaching id index 4 saves 5, so a
        // restart resumes from step 5. The saved value is never lowered.
        if (origStepIndex + 1 > this.GetNextStep()) {
            this.SaveNextStep(origStepIndex + 1);
        }

        // Must run after the reporting calls, which find steps by their position in the pending
        // list.
        this.RemoveItems(stepId);

        // Ends the FTUE whenever the pending list is empty after a step, including when it was
        // already empty after Configure.
        this.ManageFTUEFInish(stepId);

        yield return null;
    }

    private string GetClearStepId(string stepId) {
        if (string.IsNullOrEmpty(stepId)) {
            return null;
        }

        return stepId.Replace("(Clone)", string.Empty)
            .ToUpper()
            .Trim();
    }

    private void ManageFTUEStart(string stepId) {
        int stepIndex = this.GetOriginalStepIndex(stepId);

        // Not Found
        if (stepIndex < 0) {
            return;
        }

        // First Step
        if (stepIndex == 0) {
            this.analyticsController.SendFTUEStart();
        }
    }

    private void ManageFTUEFInish(string stepId) {
        if (this.stepsIntances.Count == 0) {
            this.analyticsController.SendFTUEEnd();
            this.analyticsController.FinishFTUE();
        }
    }

    private void SendPreviousFTUEStepsIds(string stepId) {
        // E.g. with pending [A, B, C], reaching C sends A and then B; a step that is not pending
        // sends nothing.
        int currentStepIndex = this.GetCurrentStepIndex(stepId);

        if (currentStepIndex < 0) {
            return;
        }

        if (currentStepIndex > 0) {
            for (int iii = 0; iii < currentStepIndex; iii++) {
                this.SendSingleFTUEStepId(this.stepsIntances[iii].name);
            }
        }
    }

    private void SendSingleFTUEStepId(string stepId) {
        if (string.IsNullOrEmpty(stepId)) {
            return;
        }

        // Both lookups must succeed: the id must be configured and still pending, so a step
        // already removed is not reported again.
        int origStepIndex = this.GetOriginalStepIndex(stepId);
        if (origStepIndex < 0) {
            return;
        }

        int currentStepIndex = this.GetCurrentStepIndex(stepId);
        if (currentStepIndex < 0) {
            return;
        }

        string stepName = this.GetStepNameFromStepId(stepId);

        this.analyticsController.SendFTUEStep(origStepIndex, stepName);
    }

    private int GetOriginalStepIndex(string stepId) {
        if (string.IsNullOrEmpty(stepId)) {
            return -1;
        }

        for (int iii = 0; iii < this.stepIds.Length; iii++) {
            string id = this.stepIds[iii];
            if (string.IsNullOrEmpty(id)) {
                continue;
            }

            // Compares without regard to case by upper-casing both sides and returns the first
            // match; null or empty configured ids are skipped.
            if (id.ToUpper() == stepId.ToUpper()) {
                return iii;
            }
        }

        return -1;
    }

    private int GetCurrentStepIndex(string stepId) {
        if (string.IsNullOrEmpty(stepId)) {
            return -1;
        }

        for (int iii = 0; iii < this.stepsIntances.Count; iii++) {
            GameObject stepGO = this.stepsIntances[iii];
            // Unity compares destroyed objects equal to null, so such entries are skipped rather
            // than read.
            if (stepGO == null) {
                continue;
            }

            string releatedStepId = stepGO.name;
            if (releatedStepId.ToUpper() == stepId.ToUpper()) {
                return iii;
            }
        }

        return -1;
    }

    private void RemoveItems(string stepId) {
        int stepIndex = this.GetCurrentStepIndex(stepId);

        if (stepIndex < 0) {
            return;
        }

        if (stepIndex > this.stepsIntances.Count) {
            return;
        }

        // Takes the reached step and everything before it; e.g. current index 2 removes and
        // destroys three instances.
        List<GameObject> items = this.stepsIntances.GetRange(0, stepIndex + 1);

        this.stepsIntances.RemoveRange(0, stepIndex + 1);

        for (int iii = 0; iii < items.Count; iii++) {
            DestroyImmediate(items[iii]);
        }
    }
}
