/*
 * Converts a loosely typed dictionary into a CharactersMoveCharactersAroundSerializer that holds
 * an order flag and a list of board coordinates with offsets. Deserialize fills a fresh instance
 * and never touches exitScreenCoords or showMoveToCoords, so those always keep their constructor
 * values.
 */
using System;
using System.Collections.Generic;
using ObnoNex.Utils;

[Serializable]
public class CharactersMoveCharactersAroundSerializer
{
    public bool isRandomOrder;
    public List<PieceCoords> moveCharacterToCoords;
    public ScreenCoords exitScreenCoords;
    bool showMoveToCoords;

    public CharactersMoveCharactersAroundSerializer()
    {
        this.isRandomOrder = false;
        this.moveCharacterToCoords = new List<PieceCoords>();
        this.exitScreenCoords = new ScreenCoords();
        this.showMoveToCoords = false;
    }

    public static CharactersMoveCharactersAroundSerializer Deserialize(object moveCharsDictionary)
    {
        CharactersMoveCharactersAroundSerializer newMoveCharsSerializer = new CharactersMoveCharactersAroundSerializer();

        Dictionary<string, object> moveCharsDic = moveCharsDictionary as Dictionary<string, object>;
        if (moveCharsDic != null)
        {
            // isRandomOrder is read only inside this branch. When moveCharacterToCoords is not
            // exactly a Dictionary<string, object>[], the flag stays false even if the dictionary
            // contains it, and a missing moveCharacterToCoords key throws KeyNotFoundException.
            if (moveCharsDic["moveCharacterToCoords"].GetType() == (typeof(Dictionary<string, object>[])))
            {
                newMoveCharsSerializer.isRandomOrder = (bool)moveCharsDic.TryGetValue("isRandomOrder", false);
                var coordsDic = ((Dictionary<string, object>[])moveCharsDic["moveCharacterToCoords"]);
                PieceCoords newCoord;
                // One PieceCoords is appended for each array entry, in array order, and an empty
                // array leaves the list empty.
                foreach (Dictionary<string, object> aCoord in coordsDic)
                {
                    newCoord = new PieceCoords();
                    newCoord.row = (int)aCoord.TryGetValue("row", 0);
                    newCoord.col = (int)aCoord.TryGetValue("col", 0);
                    newCoord.horizontalOffset = (float)aCoord.TryGetValue("horizontalOffset", 0f);
                    newCoord.verticalOffset = (float)aCoord.TryGetValue("verticalOffset", 0f);
                    newMoveCharsSerializer.moveCharacterToCoords.Add(newCoord);
                }
            }
        }

        return newMoveCharsSerializer;
    }
}
