/*
 * Shows the current sequence win-condition target as text. InitComponent subscribes to the static
 * SequenceWinCondition events and writes the first sequence condition's current target. After
 * that, the handlers rewrite the text as targets finish and new ones appear, and OnDestroy removes
 * the handlers.
 */
using ElmeNex.Core.Utils;
using UnityEngine;
using UnityEngine.UI;

public class SequenceWinCondUI : MonoBehaviour
{
    public Text text;

    private void Awake()
    {
        text.text = "Waiting for Target Match";
    }

    private void OnDestroy()
    {
        // Removing a handler that was never added has no effect, so this also works when
        // InitComponent never ran.
        SequenceWinCondition.OnTargetMatchFinished -= HandleOnTargetMatchFinished;
        SequenceWinCondition.OnNewTargetMatch -= HandleOnNewTargetMatch;
        SequenceWinCondition.OnAllTargetsFinished -= HandleOnAllTargetsFinished;
    }

    private void HandleOnTargetMatchFinished(TargetMatch targetMatch)
    {
        text.text = ("Waiting for new Target Match");
    }

    private void HandleOnNewTargetMatch(TargetMatch targetMatch)
    {
        // The text is the match size followed by the colour name, e.g. a size of 4 gives "4
        // <colour name> tiles".
        text.text = targetMatch.matchSize + " " + Singleton<Match3Manager>.Instance.colorsAsset.GetName(targetMatch.color) + " tiles";
    }

    private void HandleOnAllTargetsFinished()
    {
        text.text = ("All Target Matches completed");
    }

    public void InitComponent()
    {
        SequenceWinCondition.OnTargetMatchFinished += HandleOnTargetMatchFinished;
        SequenceWinCondition.OnNewTargetMatch += HandleOnNewTargetMatch;
        SequenceWinCondition.OnAllTargetsFinished += HandleOnAllTargetsFinished;

        // The win conditions must be a MultipleWinConditions, because any other type makes the
        // cast yield null and the call throw. Only the first sequence condition found is shown.
        foreach (var item in (Singleton<Match3Manager>.Instance.WinConditions as MultipleWinConditions).GetWinConditions())
        {
            if (item is SequenceWinCondition)
            {
                var sqcw = (item as SequenceWinCondition).GetCurrentTargetMatch();
                text.text = (sqcw.matchSize + " " + Singleton<Match3Manager>.Instance.colorsAsset.GetName(sqcw.color) + " tiles");
                break;
            }
        }
    }
}
