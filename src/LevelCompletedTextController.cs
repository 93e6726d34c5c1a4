/*
 * Builds the text shown when a level is completed, from a list of win conditions and inspector-set
 * tables that map win-condition categories, tile types and player keys to localization keys.
 * GetText picks one phrase. More than one condition, or any lookup that comes back empty, falls
 * back to genericWinCondPhrase. For a single condition it maps the condition's runtime type to a
 * LevelCompletedWinCondType, localizes that category's phrase key, and fills a '{' placeholder
 * with an item name taken from the set-name, tile-name or player-key table. Every key is
 * lowercased before it is passed to Singleton<DordaTo>.Instance.localization.Get.
 */
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

/// <summary>
/// Inspector row pairing a win-condition category with the localization key of its phrase; the
/// phrase may hold a string.Format placeholder for an item name.
/// </summary>
[System.Serializable]
public class LevelCompletedPhraseByWinCondConfig
{
    public LevelCompletedWinCondType winCondType;
    public string phrase;
}

/// <summary>
/// Inspector row giving the localization key used to name a goal that has several tiles, per
/// win-condition category.
/// </summary>
[System.Serializable]
public class LevelCompletedNameByWinCondConfig
{
    public LevelCompletedWinCondType winCondType;
    public string name;
}

/// <summary>
/// Inspector row mapping an integer tile type to the localization key of that tile's name, used
/// when a goal has at most one tile.
/// </summary>
[System.Serializable]
public class LevelCompletedNameByTileTypeConfig
{
    [TileType]
    public int tileType;
    public string name;
}

/// <summary>
/// Inspector row mapping a player key to the localization key of that player's name, used for
/// versus conditions.
/// </summary>
[System.Serializable]
public class LevelCompletedNameByPlayerKeyConfig
{
    public string playerKey;
    public string name;
}

public class LevelCompletedTextController : MonoBehaviour
{

    /// <summary>
    /// Searched by GetPhraseForWinCondType; null entries are skipped, and when two rows share a
    /// category the later row wins because that loop does not stop at the first match.
    /// </summary>
    public LevelCompletedPhraseByWinCondConfig[]        singleWinConditionPhraseConfig;

    [Space(10)]
    [Header("Names")]
    public LevelCompletedNameByWinCondConfig[]          setNameForWinConditionGoalConfig;

    public LevelCompletedNameByTileTypeConfig[]         tilesNamesConfig;

    public LevelCompletedNameByPlayerKeyConfig[]        playerKeysNamesConfig;

    [Space(10)]
    [Header("Phrases")]
    public string                                       genericWinCondPhrase = "levelcompleted_wincond_phrase_generic";

    /// <summary>
    /// Returns null only for a null list. Otherwise it returns a localized phrase: either the
    /// generic one or the single condition's phrase, formatted with an item name when it holds a
    /// placeholder.
    /// </summary>
    public string GetText(List<AbstractWinCondition> winConditions)
    {
        if (winConditions == null) return null;

        string phraseFormated = null;

        // A count of 0 falls through to the else branch, which reads index 0, so callers pass at
        // least one condition.
        if (winConditions.Count > 1)
        {
            phraseFormated = Singleton<DordaTo>.Instance.localization.Get(genericWinCondPhrase.ToLowerInvariant());
        }
        else
        {
            // Only the first and only condition decides the phrase in this branch.
            var winCond = winConditions[0];
            var phrase = GetSinglePhraseForWinCond(winCond);
            if (string.IsNullOrEmpty(phrase))
            {
                phraseFormated = Singleton<DordaTo>.Instance.localization.Get(genericWinCondPhrase.ToLowerInvariant());
            }
            else
            {
                //check if phrase needs to be formatted
                if (HasParamsToFormat(phrase))
                {
                    var nameForPhrase = GetItemName(winCond);
                    if (string.IsNullOrEmpty(nameForPhrase))
                    {
                        phraseFormated = Singleton<DordaTo>.Instance.localization.Get(genericWinCondPhrase.ToLowerInvariant());
                    }
                    else
                    {
                        // The name fills index 0. For example, a localized phrase "Collect {0}"
                        // with name "gems" becomes "Collect gems".
                        phraseFormated = string.Format(phrase, nameForPhrase);
                    }
                }
                else
                {
                    phraseFormated = phrase;
                }
            }
        }

        return phraseFormated;
    }

    /// <summary>
    /// Any '{' counts as a placeholder, so a phrase with a literal brace is also sent through
    /// string.Format.
    /// </summary>
    private bool HasParamsToFormat(string text)
    {
        return text.Contains("{");
    }

    /// <summary>
    /// The type checks run in order and the first match wins, so a condition type that derives from
    /// more than one of these classes gets the earlier category. An unmatched type or a missing
    /// table row yields null.
    /// </summary>
    private string GetSinglePhraseForWinCond(AbstractWinCondition winCond)
    {
        string phraseKeyForWinCondType = null;

        if (winCond is SWWinScore)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.SCORE);
        }
        else if (winCond is SWBattleModeWinCondition)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.VERSUS);
        }
        else if (winCond is SWDropWinCondition)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.DROP);
        }
        else if (winCond is WinCollectTiles)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.COLLECT);
        }
        else if (winCond is WinDestroyTiles)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.DESTROY);
        }
        else if (winCond is WinIlluminablesOn)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.ILLUMINABLE);
        }
        else if (winCond is SequenceWinCondition)
        {
            phraseKeyForWinCondType = GetPhraseForWinCondType(LevelCompletedWinCondType.SEQUENCE);
        }

        if (string.IsNullOrEmpty(phraseKeyForWinCondType)) return null;

        var phrase = Singleton<DordaTo>.Instance.localization.Get(phraseKeyForWinCondType.ToLowerInvariant());

        return phrase;
    }

    /// <summary>
    /// Linear scan with no break: the last non-null row whose category matches supplies the key, or
    /// null if no row matches.
    /// </summary>
    private string GetPhraseForWinCondType(LevelCompletedWinCondType winCondType)
    {
        string result = null;
        for (int i = 0; i < singleWinConditionPhraseConfig.Length; i++)
        {
            var config = singleWinConditionPhraseConfig[i];
            if (config == null) continue;

            if (config.winCondType == winCondType)
            {
                result = config.phrase;
            }
        }
        return result;
    }

    /// <summary>
    /// A goal count above 1 selects the category-wide set name; 0 or 1 selects the name of the
    /// single tile or player.
    /// </summary>
    private string GetItemName(AbstractWinCondition winCond)
    {
        string finalName = null;

        var goalNum = GetGoalNumForWinCond(winCond);
        if (goalNum > 1)
        {
            finalName = GetSetNameForWinCond(winCond);
        }
        else
        {
            finalName = GetSingleItemNameForWinCond(winCond);
        }

        return finalName;
    }

    /// <summary>
    /// Collect and destroy conditions count their destroyTiles entries. Every other type counts as
    /// one goal, so for them GetItemName always takes the single-item path.
    /// </summary>
    private int GetGoalNumForWinCond(AbstractWinCondition winCond)
    {
        int result = 0;
        if (winCond is WinCollectTiles)
        {
            // An empty array gives 0, which then takes the single-item path and finds no first
            // tile, so the result is null.
            result = (winCond as WinCollectTiles).destroyTiles.Length;
        }
        else if (winCond is WinDestroyTiles)
        {
            result = (winCond as WinDestroyTiles).destroyTiles.Length;
        }
        else
        {
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Uses the same type-to-category order as GetSinglePhraseForWinCond, but reads
    /// setNameForWinConditionGoalConfig; a missing row yields null.
    /// </summary>
    private string GetSetNameForWinCond(AbstractWinCondition winCond)
    {
        string nameKeyForSetInWinCondGoal = null;

        if (winCond is SWWinScore)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.SCORE);
        }
        else if (winCond is SWBattleModeWinCondition)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.VERSUS);
        }
        else if (winCond is SWDropWinCondition)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.DROP);
        }
        else if (winCond is WinCollectTiles)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.COLLECT);
        }
        else if (winCond is WinDestroyTiles)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.DESTROY);
        }
        else if (winCond is WinIlluminablesOn)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.ILLUMINABLE);
        }
        else if (winCond is SequenceWinCondition)
        {
            nameKeyForSetInWinCondGoal = GetSetNameForWinCondType(LevelCompletedWinCondType.SEQUENCE);
        }

        if (string.IsNullOrEmpty(nameKeyForSetInWinCondGoal)) return null;

        var nameForSetInWinCondGoal = Singleton<DordaTo>.Instance.localization.Get(nameKeyForSetInWinCondGoal.ToLowerInvariant());

        return nameForSetInWinCondGoal;
    }

    /// <summary>
    /// Only versus, drop, collect and destroy conditions can produce a name here; any other type
    /// returns null, which makes GetText use the generic phrase.
    /// </summary>
    private string GetSingleItemNameForWinCond(AbstractWinCondition winCond)
    {
        string nameKeyForGoal = null;

        if (winCond is SWBattleModeWinCondition)
        {
            var battleCond = winCond as SWBattleModeWinCondition;
            // The name is taken from player02Key, not from the first player.
            nameKeyForGoal = GetPlayNameForPlayerKey(battleCond.player02Key);
        }
        // This starts a new if chain, separate from the versus check above. A versus condition
        // matches none of its branches, so its name key is kept.
        if (winCond is SWDropWinCondition)
        {
            var dropCond = winCond as SWDropWinCondition;
            // The first tile entry alone names the goal; a null array, empty array or null first
            // entry leaves the key null.
            if(dropCond.destroyTiles != null
                && dropCond.destroyTiles.Length > 0
                && dropCond.destroyTiles[0] != null)
            {
                int tileType = dropCond.destroyTiles[0].tileType;
                nameKeyForGoal = GetTileNameForTileType(tileType);
            }
        }
        else if (winCond is WinCollectTiles)
        {
            var collectCond = winCond as WinCollectTiles;
            if(collectCond.destroyTiles != null
                && collectCond.destroyTiles.Length > 0
                && collectCond.destroyTiles[0] != null)
            {
                int tileType = collectCond.destroyTiles[0].tileType;
                nameKeyForGoal = GetTileNameForTileType(tileType);
            }
        }
        else if (winCond is WinDestroyTiles)
        {
            var destroyCond = winCond as WinDestroyTiles;
            if(destroyCond.destroyTiles != null
                && destroyCond.destroyTiles.Length > 0
                && destroyCond.destroyTiles[0] != null)
            {
               int tileType = destroyCond.destroyTiles[0].tileType;
               nameKeyForGoal = GetTileNameForTileType(tileType); 
            }
        }

        if (string.IsNullOrEmpty(nameKeyForGoal)) return null;

        var nameForGoal = Singleton<DordaTo>.Instance.localization.Get(nameKeyForGoal.ToLowerInvariant());

        return nameForGoal;
    }

    /// <summary>
    /// Linear scan that stops at the first non-null row with a matching category; returns null when
    /// none matches.
    /// </summary>
    private string GetSetNameForWinCondType(LevelCompletedWinCondType winCondType)
    {
        string result = null;
        for (int i = 0; i < setNameForWinConditionGoalConfig.Length; i++)
        {
            var config = setNameForWinConditionGoalConfig[i];
            if (config == null) continue;

            if (config.winCondType == winCondType)
            {
                result = config.name;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Compares tile types by integer equality and returns the first matching row's key, or null.
    /// </summary>
    private string GetTileNameForTileType(int tileType)
    {
        string result = null;
        for (int i = 0; i < tilesNamesConfig.Length; i++)
        {
            var config = tilesNamesConfig[i];
            if (config == null) continue;

            if (config.tileType == tileType)
            {
                result = config.name;
                break;
            }
        }
        return result;
    }

    /// <summary>
    /// Player keys are compared with string equality, which is case-sensitive; the first matching
    /// row wins.
    /// </summary>
    private string GetPlayNameForPlayerKey(string playerKey)
    {
        string result = null;
        for (int i = 0; i < playerKeysNamesConfig.Length; i++)
        {
            var config = playerKeysNamesConfig[i];
            if (config == null) continue;

            if (config.playerKey == playerKey)
            {
                result = config.name;
                break;
            }
        }
        return result;
    }
}
