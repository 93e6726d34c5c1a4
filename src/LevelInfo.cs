/*
 * Pairs a level as loaded with an editable copy, so tools can tell whether it changed, label it,
 * write character templates back to JSON strings, and rename its prefab file when the description
 * changes. currentLevel comes from Level.Clone, a shallow copy, so the board, reward and tutorial
 * lists are shared with originalLevel.
 */
using System;
using Core.Json.Levels;
using JsonFx.Json;
using ObnoNex.AppManager;
using ObnoNex.Utils;
using UnityEngine;

[Serializable]
public class LevelInfo
{

    public Level originalLevel;
    public Level currentLevel;

	public LevelInfo(Level level)
    {
        originalLevel = level;
        currentLevel = level.Clone() as Level;
	}

    public bool Dirty
    {
        get
        {

			// Compares only six scalar fields. Edits inside the shared lists, such as puzzle or
			// the tiers, show up in both levels and never mark the level dirty.
			if (  originalLevel.inProgress != currentLevel.inProgress || 
                originalLevel.index != currentLevel.index ||
                    originalLevel.difficulty != currentLevel.difficulty ||
                    originalLevel.isBlocked != currentLevel.isBlocked ||
                    originalLevel.layoutPrefab != currentLevel.layoutPrefab ||
                    originalLevel.description != currentLevel.description )
            {
                return true;
            }

            return false;
        }
    }

    public string GetName( int numberToStart)
    {
        // if we change the index we show the two index to know wich one is
        if(originalLevel.index != currentLevel.index)
        {
            // numberToStart offsets the zero-based index to a displayed number: with numberToStart
            // 10 and index 0, the label reads Level 11.
            return "Old level "+ (numberToStart+ originalLevel.index +1) +" - Current Level "+
                (numberToStart+currentLevel.index+1) +": " + currentLevel.description;
        }
        else
        {
            return "Level " +(numberToStart+ originalLevel.index +1) + ": " + currentLevel.description;
        }
    }

    public void UpdateCharacters()
    {

        // Rebuilds each board's charactersV2 strings from its templates, the reverse of GetPuzzle.
        // Because the boards are shared, originalLevel sees the new strings too.
        foreach (var board in currentLevel.puzzle)
        {
            
          board.charactersV2.Clear();
            foreach (var characterTemplate in board.charactersTemplate)
            {
              characterTemplate.SerializeContent();
              var c =  JsonWriter.Serialize(characterTemplate);

              board.charactersV2.Add(c);
            }
        }

    }
    
    public void UpdatePrefab( string chapter)
    {
        if (originalLevel.description != currentLevel.description)
        {
            // Both paths come from the descriptions, so this relies on originalLevel still holding
            // the old one. File.Move throws if the destination already exists, and the .meta file
            // is moved only when it is present.
            var source  = DordaTo.LEVELS_FULL_PATH + chapter + "/" + originalLevel.description + ".prefab";
            var destiny = DordaTo.LEVELS_FULL_PATH + chapter + "/" + currentLevel.description + ".prefab";

            if (System.IO.File.Exists(source))
            {
                System.IO.File.Move(source, destiny);
                if (System.IO.File.Exists(source + ".meta"))
                {
                    System.IO.File.Move(source + ".meta", destiny + ".meta");
                }
            }
            else
            {
                Debug.LogError("The file: " + source + " doesn't exist");
            }
        } 
    }
	
}
