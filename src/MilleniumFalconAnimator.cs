/*
 * Animator for a shooter character that fires at another character named in its temporal data.
 * AttackAnim reads a change-state string, treats the part before the first '-' as a character
 * name, and finds that character in the scene. It then locks input, marks the board unstable,
 * stores the target's spawn position and fires the shoot trigger. DoShot tweens the shot toward
 * that position and ends the action when the tween is done, and IdleAnim releases the input lock
 * and asks the board logic to check stability again.
 */
using System;
using UnityEngine;

using System.Linq;
using ElmeNex.Core.Utils;
using ObnoNex.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using DG.Tweening;

public class MilleniumFalconAnimator : ShooterAnimator
{
    public float timeToShot = 1.5f;
    public string shootTrigger = "Shoot";

    public string upsideAudioEvent = "MilleniumFalconUpsideDown";

    /// <summary>
    /// (-1,-1,-1) means there is no target, and DoShot does nothing while it holds.
    /// </summary>
    Vector3 destPos = new Vector3(-1, -1, -1);

    /// <summary>
    /// Set when AttackAnim locks input, so that IdleAnim unlocks once for each attack.
    /// </summary>
    bool locked = false;

    [AnimatorMethod]
    public void IdleAnim()
    {
        Debug.Log("MILLENIUM IDLE ANIM!!!");
        if (locked)
        {
            locked = false;
            RenneZoUtils.Instance.UnlockInput(false);
            Match3Manager.Instance.logic.TryCheckStableBoard();
        }
    }

    [AnimatorMethod]
    public void AttackAnim()
    {
        string stateDataName = MyCharacter.Actions.GetTemporalData<string>(AbstractAction.changeStateKey, string.Empty);
        if (!string.IsNullOrEmpty(stateDataName))
        {
            string[] dataSplit = stateDataName.Split('-');
            // Example: "Name-3" gives "Name"; a string with no '-' is used whole.
            string characterName = dataSplit[0];
            CharacterActions characterAction = FoundCharacter(characterName);
            

            if (characterAction != null)
            {
                Match3Manager.Instance.logic.IsBoardStable = false;
                RenneZoUtils.Instance.LockInput(false);
                locked = true;
                destPos = characterAction.MyCharacter.Animator.spawnTransform.position;
                AudioEventsBroadcaster.SendAudioEvent(upsideAudioEvent);
                MyAnimator.SetTrigger(shootTrigger);
            }
            else
            {
                // If no character matches or no name is stored, the action ends at once and input
                // is never locked.
                RaiseManualFinish();
            }
        }
        else
        {
            RaiseManualFinish();
        }
    }

    public void DoShot()
    {
        if (!destPos.Equals(new Vector3(-1, -1, -1)))
        {
            // destPos is reset before the action ends, so calling again without a new attack does
            // nothing.
            shootAnim.DoShootAnim(MyCharacter.Animator.spawnTransform.position, destPos, () =>
            {
                destPos = new Vector3(-1, -1, -1);
                RaiseManualFinish();
            });
        }
    }

    CharacterActions FoundCharacter(string characterName)
    {
        // Scans every active CharacterActions in the scene and returns the first whose name is
        // exactly equal, or null when none matches.
        var allCharacters = FindObjectsOfType<CharacterActions>().ToList();
        if (allCharacters != null && allCharacters.Count > 0)
        {
            foreach( var c in allCharacters)
            {
                if (c.CharacterName.Equals(characterName))
                {
                    return c;
                }
            }
        }
        return null;
    }
}
