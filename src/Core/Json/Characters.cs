/*
 * Looks up character entries by name in CharactersJson. Type resolution for action types is
 * delegated to the data object.
 */
using UnityEngine;
using System;

namespace Core.Json
{
    public class Characters
    {
        private CharactersJson characterData;
        private StoreDeviceConfig appliedDeviceConfig;

        public Characters(CharactersJson _characterData)
        {
            characterData = _characterData;
        }

        /// <summary>
        /// Linear scan with exact, case-sensitive name comparison. It returns the first match, or
        /// null when nothing matches.
        /// </summary>
        public CharacterInfo GetCharacterInfo(string name)
        {
            for(int i=0; i< characterData.charactersInLevels.Count; i++)
            {
                if(characterData.charactersInLevels[i].name == name)
                {
                    return characterData.charactersInLevels[i];
                }
            }
            return null;
        }

        public Type GetCharacterType(string actionType)
        {
            return characterData.GetCharacterType(actionType);
        }
    }
}
