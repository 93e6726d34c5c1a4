/*
 * Base class for per-character level data that is rebuilt from JsonFx-style dictionaries. A
 * subclass's Deserialize creates a fresh instance in newCharacter and then calls
 * DeserializeGenericInfo. That method copies the CharacterInfo flags, reads the shared fields and
 * the four optional sub-serializers, and leaves the raw dictionary in characterDictionary so the
 * subclass can read its own keys. Deserialize returns the new instance; the object it was called
 * on acts as a factory and keeps both of those fields set afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Core.Json.Levels.CharactersSerializer
{
    [Serializable]
    public abstract class AbstractCharacterSerializer : ICloneable
    {
        /// <summary>
        /// Set by the subclass's Deserialize before DeserializeGenericInfo runs;
        /// DeserializeGenericInfo writes into this instance, not into the calling object.
        /// </summary>
        protected AbstractCharacterSerializer newCharacter;
        /// <summary>
        /// Raw dictionary from the most recent Deserialize call, kept so subclasses can read their
        /// own keys after the shared ones.
        /// </summary>
        protected Dictionary<string, object> characterDictionary;

        public string prefab;
        public int position;
        public bool isInmortal;
        public int hits;

        [Colors]
        public int tileColor;
        /// <summary>
        /// -1 is also the value DeserializeGenericInfo assigns when the key is absent.
        /// </summary>
        public int maxActionsExecutions = -1;
        public bool invokeOnStableBoard = true;

        public bool actsAlone;
        public int priority;

        /// <summary>
        /// This flag and the three below are set by LoadCharacterInfo from the matching need*
        /// values of CharacterInfo.
        /// </summary>
        [UnityEngine.HideInInspector]
        public bool selectTargetIsActive;

        [UnityEngine.HideInInspector]
        public bool moveCharactersAroundIsActive;

        [UnityEngine.HideInInspector]
        public bool throwGraphicAtCharacterIsActive;

        [UnityEngine.HideInInspector]
        public bool expandBoardIsActive;

        public CharactersSelectTargetSerializer characterSelectTarget;
        public CharactersMoveCharactersAroundSerializer charactersMoveCharactersAround;
        public CharactersExpandBoardSerializer characterExpandBoardSerializer;
        public ThrowGraphicAtCharacterSerializer throwGraphicAtCharacterSerializer;


        /// <summary>
        /// Every instance starts with non-null sub-serializers, so one whose flag is off or whose
        /// key is absent keeps a default object instead of null.
        /// </summary>
        public AbstractCharacterSerializer()
        {
            characterSelectTarget = new CharactersSelectTargetSerializer();
            charactersMoveCharactersAround = new CharactersMoveCharactersAroundSerializer();
            characterExpandBoardSerializer = new CharactersExpandBoardSerializer();
            throwGraphicAtCharacterSerializer = new ThrowGraphicAtCharacterSerializer();
        }

        /// <summary>
        /// Returns the prefab file names in the characters folder with ".prefab" removed. GetFiles
        /// throws if that folder does not exist.
        /// </summary>
        private string[] GetCharactersNames()
        {
            DirectoryInfo characterDirectory = new DirectoryInfo(ObnoNex.AppManager.DordaTo.CHARACTERS_FULL_PATH);
            FileInfo[] files = characterDirectory.GetFiles("*.prefab");
            string[] result = new string[files.Length];

            for (int i = 0; i < files.Length; i++)
            {
                result[i] = files[i].Name.Replace(".prefab", string.Empty);
            }

            return result;
        }

        /// <summary>
        /// Implementations build and return a new instance from the raw dictionary, the
        /// CharacterInfo of its type and a thumbnails path object.
        /// </summary>
        public abstract AbstractCharacterSerializer Deserialize(object characterSerializer, CharacterInfo info, object thumbnailsPath);

        /// <summary>
        /// MemberwiseClone is shallow, so the clone shares the sub-serializer objects and the
        /// dictionary with the original.
        /// </summary>
        public virtual object Clone()
        {
            return MemberwiseClone();
        }

        public void LoadCharacterInfo(CharacterInfo info)
        {
            isInmortal = info.isInmortal;
            selectTargetIsActive = info.needSelectTarget;
            moveCharactersAroundIsActive = info.needMoveAroundCharacters;
            expandBoardIsActive = info.needExpandBoard;
            throwGraphicAtCharacterIsActive = info.needThrowGraphicAtCharacter;
        }

        /// <summary>
        /// Requires newCharacter to be set and characterSerializer to be a Dictionary&lt;string,
        /// object&gt;. The keys 'prefab', 'hits', 'isInmortal', 'position' and 'tileColor' must be
        /// present with matching types, or the lookups and casts throw.
        /// </summary>
        protected void DeserializeGenericInfo(object characterSerializer, CharacterInfo info)
        {
            // Flags are loaded first, so the isInmortal value copied from CharacterInfo is
            // overwritten by the level's own value further down.
            newCharacter.LoadCharacterInfo(info);

            characterDictionary = characterSerializer as Dictionary<string, object>;

            // A sub-serializer is read only when its key is present and the character type enables
            // it; otherwise the constructor's default object stays.
            if (characterDictionary.ContainsKey("characterSelectTarget") && info.needSelectTarget)
            {
                newCharacter.characterSelectTarget = CharactersSelectTargetSerializer.Deserialize(characterDictionary["characterSelectTarget"]);
            }

            if (characterDictionary.ContainsKey("charactersMoveCharactersAround") && info.needMoveAroundCharacters)
            {
                newCharacter.charactersMoveCharactersAround = CharactersMoveCharactersAroundSerializer.Deserialize(characterDictionary["charactersMoveCharactersAround"]);
            }

            if (characterDictionary.ContainsKey("characterExpandBoardSerializer") && info.needExpandBoard)
            {
                newCharacter.characterExpandBoardSerializer = CharactersExpandBoardSerializer.Deserialize(characterDictionary["characterExpandBoardSerializer"]);
            }

            if (characterDictionary.ContainsKey("throwGraphicAtCharacterSerializer") && info.needThrowGraphicAtCharacter)
            {
                newCharacter.throwGraphicAtCharacterSerializer = ThrowGraphicAtCharacterSerializer.Deserialize(characterDictionary["throwGraphicAtCharacterSerializer"]);
            }

            newCharacter.prefab = (string)characterDictionary["prefab"];
            newCharacter.hits = (int)characterDictionary["hits"];
            newCharacter.isInmortal = (bool)characterDictionary["isInmortal"];
            newCharacter.position = (int)characterDictionary["position"];
            newCharacter.tileColor = (int)characterDictionary["tileColor"];
            // Optional keys with their defaults: maxActionsExecutions -1, invokeOnStableBoard
            // true, priority 0 and actsAlone true. For example, a dictionary without 'priority'
            // gives priority 0.
            var key = "maxActionsExecutions";
            if (characterDictionary.ContainsKey(key))
            {
                newCharacter.maxActionsExecutions = (int)characterDictionary[key];
            }
            else
            {
                newCharacter.maxActionsExecutions = -1;
            }
            key = "invokeOnStableBoard";
            if (characterDictionary.ContainsKey(key))
            {
                newCharacter.invokeOnStableBoard = (bool)characterDictionary[key];
            }
            else
            {
                newCharacter.invokeOnStableBoard = true;
            }

            key = "priority";
            if (characterDictionary.ContainsKey(key))
            {
                newCharacter.priority = (int)characterDictionary[key];
            }
            else
            {
                newCharacter.priority = 0;
            }

            key = "actsAlone";
            if (characterDictionary.ContainsKey(key))
            {
                newCharacter.actsAlone = (bool)characterDictionary[key];
            }
            else
            {
                newCharacter.actsAlone = true;
            }
        }
    }
}
