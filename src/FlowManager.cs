/*
 * Runs a list of FlowAction steps in order, starting runs of consecutive steps that share a
 * non-empty Group together. It moves on only when every step in a batch has completed or failed
 * its condition. ExecuteFlow copies the reference list into a working list and raises the
 * pre-check and start events. CheckNextActions then builds each batch, and ExecuteAction
 * subscribes to both end events of each step before evaluating it. OnActionLifeEnded removes
 * finished steps, and when the batch empties it can jump to the step type reported by the last one
 * to finish.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DebugTools;

public class FlowManager : MonoBehaviour
{
    public event Action OnFlowPreChecks;
    public event Action OnFlowStarted;
    public event Action OnFlowCompleted;

    private int currentActionIndex = 0;

    public bool IsRunning { get; private set; }

    private List<FlowAction> mapFlowActionsReference = new List<FlowAction>();

    private List<FlowAction> actionsToProcess = new List<FlowAction>();
    private List<FlowAction> actionsBatch = new List<FlowAction>();

    /// <summary>
    /// Stores the list itself, not a copy; each ExecuteFlow copies it, so InsertAction changes
    /// affect only the current run.
    /// </summary>
    public void Init(List<FlowAction> mapFlowActionsReference)
    {
        this.mapFlowActionsReference = mapFlowActionsReference;
    }

    void ResetToInitialState()
    {
        actionsToProcess.Clear();
        currentActionIndex = 0;

        actionsToProcess = new List<FlowAction>(mapFlowActionsReference);
    }

    public void ExecuteFlow()
    {
        ResetToInitialState();

        // Pre-check handlers run after the working list is rebuilt, so inserts made there survive,
        // while inserts made before ExecuteFlow are dropped by the reset.
        if (OnFlowPreChecks != null)
            OnFlowPreChecks();

        if (OnFlowStarted != null)
            OnFlowStarted();

        IsRunning = true;
        CheckNextActions();
    }

    public void InsertAction(FlowAction actionToInsert, Type referenceAction, bool insertAfter = true)
    {
        if (actionsToProcess.Any(a => a.GetType() == referenceAction))
        {
            // Uses the first step of the reference type: the new step goes after it when
            // insertAfter is true, else at its position, pushing it back by one.
            int indexPosition = insertAfter ? actionsToProcess.IndexOf(actionsToProcess.Find(a => a.GetType() == referenceAction)) + 1 : actionsToProcess.IndexOf(actionsToProcess.Find(a => a.GetType() == referenceAction));

            actionsToProcess.Insert(indexPosition, actionToInsert);

            Debugger.LogInfo("Inserting action: " + actionToInsert.GetType());
        }
        else
        {
            Debugger.LogWarning("There is no: " + referenceAction + " in flow. Skipping insert action.");
        }
    }

    private void CheckNextActions()
    {
        if (currentActionIndex < actionsToProcess.Count)
        {
            // Build the next batch of parallel actions
            actionsBatch.Clear();
            actionsBatch.Add(actionsToProcess[currentActionIndex]);

            string group = actionsToProcess[currentActionIndex].Group;

            // Example: groups null, A, A, B starting at index 0 give batches [0], [1, 2], [3]; a
            // step with an empty Group always runs alone.
            for (int i = currentActionIndex + 1; i < actionsToProcess.Count; i++)
            {
                if (!string.IsNullOrEmpty(actionsToProcess[i].Group) && actionsToProcess[i].Group == group)
                {
                    actionsBatch.Add(actionsToProcess[i]);
                }
                else
                {
                    break;
                }
            }

            // The index moves past the batch before any step runs, so a jump set in
            // OnActionLifeEnded replaces it.
            currentActionIndex += actionsBatch.Count;
            ExecuteParallelBatch();
        }
        else
        {
            IsRunning = false;

            if (OnFlowCompleted != null)
                OnFlowCompleted();
        }
    }

    private void ExecuteParallelBatch()
    {
        // Create a copy of batch to avoid issues if an action completes immediately
        List<FlowAction> batchCopy = new List<FlowAction>(actionsBatch);

        foreach (var action in batchCopy)
        {
            ExecuteAction(action);
        }
    }

    private void ExecuteAction(FlowAction action)
    {
        // Both events go to the same handler, which removes both subscriptions, so a step reused
        // in a later run is not subscribed twice.
        action.OnActionCompleted += OnActionLifeEnded;
        action.OnConditionNotMet += OnActionLifeEnded;

        // Evaluate the action (this may trigger OnActionCompleted or OnConditionNotMet)
        action.Evaluate();
    }

    private void OnActionLifeEnded(FlowAction action, Type type)
    {
        action.OnActionCompleted -= OnActionLifeEnded;
        action.OnConditionNotMet -= OnActionLifeEnded;

        // Remove action from current batch
        actionsBatch.Remove(action);

        // If all actions in this batch are done, go to next batch
        if (actionsBatch.Count == 0)
        {
            //Prioritize jump if there's a jump in the actions and if the conditions were met.
            if (type != null)
            {
                // Only the jump type of the step that finishes last in a batch is used; the flow
                // resumes at the first step of that type, which can be earlier and so repeat
                // steps.
                if (actionsToProcess.Any(a => a.GetType() == type))
                {
                    currentActionIndex = actionsToProcess.FindIndex(a => a.GetType() == type);
                    Debugger.LogInfo("Jumping in flow to: " + actionsToProcess[currentActionIndex].GetType());
                }
                else
                {
                    Debugger.LogWarning("There is no: " + type + " in flow. Skipping jump in flow.");
                }
            }

            CheckNextActions();
        }
    }
}
