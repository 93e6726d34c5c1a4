/*
 * Finds characters in the game's world representation by GameObject name and reads or overwrites
 * their tile-collection and turn counters, so tutorial steps can set a character's state directly.
 * The world representation root comes from the inspector or, if that is empty, from SWGame in
 * Awake. Every public method resolves the character through GetCharacter and then works on
 * components found on it or its children. An empty name, an unknown character or a missing
 * component ends the call with null, -1 or no change.
 */
using ElmeNex.Core.Utils;
using ObnoNex.Game.Match3Engine.GameFlow;
using ObnoNex.Game.Match3Engine.LevelControllers;
using ObnoNex.Game.WorldRepresentation.Characters;
using ObnoNex.Game.WorldRepresentation.Characters.Behaviours;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tutorial world representation controller.
/// </summary>
public class TutorialWorldRepresentationController : Singleton<TutorialWorldRepresentationController>
{
    #region Public Stats

    /// <summary>
    /// The world representation.
    /// </summary>
    public GameObject worldRepresentation;

    #endregion

    #region External functions

    /// <summary>
    /// Awake this instance.
    /// </summary>
    void Awake()
    {
        // The inspector assignment wins, and SWGame is read only when it is empty. Awake therefore
        // needs SWGame.Instance to be available at that point.
        if (worldRepresentation == null &&
            SWGame.Instance.worldRepresentation != null)
            worldRepresentation = SWGame.Instance.worldRepresentation.gameObject;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Gets the character.
    /// </summary>
    /// <returns>The character.</returns>
    /// <param name="name">Name.</param>
    public GameObject GetCharacter(string name)
    {
        if (worldRepresentation == null) return null;

        // Character components are searched first and CharacterBehaviour components second. Within
        // each search, the first object whose GameObject name equals name exactly is returned, and
        // inactive children are skipped because GetComponentsInChildren excludes them by default.
        Character[] characters = worldRepresentation.GetComponentsInChildren<Character>();
        if (characters != null && characters.Length > 0)
        {
            foreach (Character character in characters)
            {
                if (character.gameObject.name == name)
                    return character.gameObject;
            }
        }

        CharacterBehaviour[] chars = worldRepresentation.GetComponentsInChildren<CharacterBehaviour>();
        if (chars == null) return null;

        foreach (CharacterBehaviour c in chars)
        {
            if (c.gameObject.name == name)
                return c.gameObject;
        }

        return null;
    }

    /// <summary>
    /// Sets the name of the character depletion tiles.
    /// </summary>
    /// <param name="characterName">Character name.</param>
    /// <param name="tilesNumber">Tiles number.</param>
    public void SetCharacterDestroyCurrentTiles(string characterName, int tilesNumber)
    {
        if (string.IsNullOrEmpty(characterName))
            return;

        GameObject c = GetCharacter(characterName);
        if (c == null) return;

        // A CollectTileAction takes precedence and ends the call. Otherwise both the newer
        // controller and its counter panel must exist, so the two are updated together or not at
        // all; a character with the controller but no panel keeps its old value.
        CollectTileAction collectTileAction = c.GetComponentInChildren<CollectTileAction>();
        if (collectTileAction != null)
        {
            collectTileAction.SetCollectorValue(tilesNumber);
            return;
        }

        // For new CollectTileActions
        CollectTilesActionController ctaController = c.GetComponentInChildren<CollectTilesActionController>();
        UICounterPanelConfigurator counter = c.GetComponentInChildren<UICounterPanelConfigurator>();
        if (ctaController == null || counter == null)
            return;

        ctaController.SetCurrentDestroyTiles(tilesNumber);
        counter.SetCurrentDestroyTiles(tilesNumber);
    }

    /// <summary>
    /// Sets the name of the character turn number.
    /// </summary>
    /// <param name="characterName">Character name.</param>
    /// <param name="turnNumber">Turn number.</param>
    public void SetCharacterTurnNumber(string characterName, int turnNumber)
    {
        if (string.IsNullOrEmpty(characterName))
            return;

        GameObject c = GetCharacter(characterName);
        if (c == null) return;

        // Each of the three turn holders is updated independently when present, so a character
        // that carries only a counter panel still gets its displayed turns set.
        TurnActionController tac = c.GetComponentInChildren<TurnActionController>();
        UICounterPanelConfigurator counter = c.GetComponentInChildren<UICounterPanelConfigurator>();
        WaitForBoardEventAction wfbea = c.GetComponentInChildren<WaitForBoardEventAction>();

        if (tac != null)
        {
            tac.SetTurnsNumber(turnNumber);
        }

        if (counter != null)
        {
            counter.SetCurrentTurns(turnNumber);
        }

        if (wfbea != null)
        {
            wfbea.SetCurrentTurns(turnNumber);
        }
    }

    /// <summary>
    /// Gets the character current turns.
    /// </summary>
    /// <returns>The character current turns.</returns>
    /// <param name="characterName">Character name.</param>
    public int GetCharacterCurrentTurns(string characterName)
    {
        // -1 signals an empty name, an unknown character or no counter panel, and the returned
        // value comes from the counter panel alone, not from TurnActionController.
        if (string.IsNullOrEmpty(characterName))
            return -1;

        GameObject c = GetCharacter(characterName);
        if (c == null) return -1;

        UICounterPanelConfigurator counter = c.GetComponentInChildren<UICounterPanelConfigurator>();

        if (counter == null)
            return -1;

        return counter.GetCurrentTurns();
    }

    /// <summary>
    /// Gets the character behaviours.
    /// </summary>
    /// <returns>The character behaviours.</returns>
    /// <param name="characterName">Character name.</param>
    public List<AbstractBaseBehaviour> GetCharacterBehaviours(string characterName)
    {
        if (string.IsNullOrEmpty(characterName))
            return null;

        GameObject c = GetCharacter(characterName);
        if (c == null) return null;

        AbstractBaseBehaviour[] bv = c.GetComponentsInChildren<AbstractBaseBehaviour>();
        if (bv == null) return null;

        // The array from GetComponentsInChildren, which includes c itself, is copied into a new
        // list, so callers can add or remove entries without touching the components.
        return new List<AbstractBaseBehaviour>(bv);
    }

    #endregion Public Methods
}
