/*
 * Deserializes a character driven by turns. It creates the typed instance, lets
 * DeserializeGenericInfo handle the shared data, and then reads three integer turn settings
 * straight from characterDictionary.
 */
using System;

namespace Core.Json.Levels.CharactersSerializer
{
    [Serializable]
    public class CharacterTurnSerializer : AbstractCharacterSerializer, ICloneable
    {
        public int repeatActionInvokeMaxTimes;
        public int waitNturnsBeforeFirstActionInvocation;
        public int doActionAfterTurns;

        public CharacterTurnSerializer()
            : base()
        {
        }

        public override AbstractCharacterSerializer Deserialize(object characterCollectSerializer, CharacterInfo info, object thumbnailsPath)
        {
            // newCharacter is assigned before DeserializeGenericInfo runs. The as-cast below then
            // relies on it still being a CharacterTurnSerializer, because a null result would fail
            // on the first assignment. Unlike the other serializers, the three keys are read by
            // direct indexing, with no default values.
            newCharacter = new CharacterTurnSerializer();

            DeserializeGenericInfo(characterCollectSerializer, info);

            CharacterTurnSerializer newtypedCharacter = newCharacter as CharacterTurnSerializer;
            newtypedCharacter.repeatActionInvokeMaxTimes = (int)characterDictionary["repeatActionInvokeMaxTimes"];
            newtypedCharacter.waitNturnsBeforeFirstActionInvocation = (int)characterDictionary["waitNturnsBeforeFirstActionInvocation"];
            newtypedCharacter.doActionAfterTurns = (int)characterDictionary["doActionAfterTurns"];

            return newtypedCharacter;
        }
    }
}
