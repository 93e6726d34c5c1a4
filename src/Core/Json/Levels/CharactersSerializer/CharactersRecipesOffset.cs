/*
 * Medium and hard recipe offsets for a character, where -999 marks a value that has not been set.
 */
using System;


namespace Core.Json.Levels.CharactersSerializer
{
    [Serializable]
    public class CharactersRecipesOffset
    {
        public int mediumOffset;
        public int hardOffset;

        public CharactersRecipesOffset()
        {
            mediumOffset = -999;
            hardOffset = -999;
        }
        
        /// <summary>
        /// Both keys must exist as ints in the dictionary, or the lookup or the cast throws. There
        /// is no -999 fallback when converting.
        /// </summary>
        public static CharactersRecipesOffset Deserialize(object recipeOffset)
        {
            CharactersRecipesOffset offset = new CharactersRecipesOffset();
            System.Collections.Generic.Dictionary<string, object> item = recipeOffset as System.Collections.Generic.Dictionary<string, object>;
            offset.mediumOffset = (int)item["mediumOffset"];
            offset.hardOffset = (int)item["hardOffset"];
            return offset;
        }
    }
}
