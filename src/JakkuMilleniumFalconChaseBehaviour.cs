/*
 * Animates a ship actor during a level. Its Enter animation is queued as an action that runs
 * before the objective panel. It barrel-rolls whenever a destroyed tile's color equals tileColor,
 * and it plays a happy animation on a win. Static event subscriptions made in Start are removed in
 * OnDestroy, so the static events do not keep calling a destroyed component.
 */
using UnityEngine;
using System.Collections;
using ObnoNex.Game.Match3Engine.GameFlow;
using ElmeNex.Core.Utils;

public class JakkuMilleniumFalconChaseBehaviour : MonoBehaviour
{
    public Animator myAnimator;
    public AbstractTile myTile;
    public int tileColor;
    public float secondsBetweenIdleSounds = 3;
    
    protected AudioSource currentAudioSource;

    /// <summary>
    /// Reset runs when the component is added or reset in the editor, and it fills myAnimator from
    /// the same object.
    /// </summary>
    void Reset()
    {
        myAnimator = GetComponent<Animator>();
    }

    void Awake()
    {
        // Queued before the objective panel, as the ship's entrance; EndDoEnter reports it finished.
        Singleton<SWGame>.Instance.Logic.AddActionBeforeObjectivePanel(DoEnter);
    }

    private void Start()
    {
        Match3TurnDirector.OnAnyTileDestroyed += HandleOnAnyTileDestroyed;
        Match3Logic.OnWinGame += HandleOnWinGame;
        StartCoroutine(PlayIdleSound());
    }

    private IEnumerator PlayIdleSound()
    {
        yield return new WaitForSeconds(3.5f);
    }

    void OnDestroy()
    {
        StopAllCoroutines();
        Match3TurnDirector.OnAnyTileDestroyed -= HandleOnAnyTileDestroyed;
        Match3Logic.OnWinGame -= HandleOnWinGame;

    }

    public bool DoEnter()
    {
        myAnimator.SetTrigger("Enter");
        return false;
    }

    public void EndDoEnter()
    {
        Singleton<SWGame>.Instance.Logic.FinishOneActionBeforeObjectivePanel();
    }

    void HandleOnAnyTileDestroyed(AbstractTile tile)
    {
        if (tile.tileColor == tileColor)
        {
            myAnimator.SetTrigger("Barrel Roll");
        }
    }

    private void HandleOnWinGame()
    {
        myAnimator.SetTrigger("Very Happy");
    }
}
