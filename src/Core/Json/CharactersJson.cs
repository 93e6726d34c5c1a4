/*
 * Serializable character catalog: per-level character entries and map characters with their XP
 * levels. Each entry's actionType names a subclass of AbstractCharacterSerializer. The constructor
 * fills a static table mapping short class names to assembly-qualified names, taken from that
 * class's assembly, and GetCharacterType uses it to turn the name into a Type. Every lookup by
 * name scans charactersInLevels in order and takes the first match.
 */
using System;
using Core.Json.Levels.CharactersSerializer;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using ElmeNex.Core.Utils;

namespace Core.Json
{
    [Serializable]
    public class CharactersJson
    {
        public List<CharacterInfo> charactersInLevels;

        /// <summary>
        /// This table is static, so one built by any instance's constructor serves every
        /// CharactersJson.
        /// </summary>
        public static Dictionary<string, string> charactersAssembly;

        private Type type = typeof(AbstractCharacterSerializer);

        /// <summary>
        /// Get characters in level
        /// </summary>
        /// <returns>The characters name.</returns>
        public string[] GetCharactersName()
        {
            List<string> characters = new List<string>();
            foreach (CharacterInfo info in charactersInLevels) {
                characters.Add (info.name);
            }

            return characters.ToArray();
        }

        /// <summary>
        /// Get character type
        /// </summary>
        /// <returns>The character type.</returns>
        /// <param name="name">Name.</param>
        public Type GetCharacterType(string name)
        {
            foreach (CharacterInfo info in charactersInLevels)
            {
                if (info.name == name)
                {
                    // actionType must be a key of charactersAssembly, that is, the short class
                    // name of a serializer subclass, or the indexer throws.
                    return Type.GetType(charactersAssembly[info.actionType]);
                }
            }

            // A name not found in charactersInLevels falls back to the single-collect serializer
            // type.
            return typeof(CharacterCollectSerializer);
        }

        /// <summary>
        /// Get character info
        /// </summary>
        /// <returns>The character info.</returns>
        /// <param name="name">Name.</param>
        public CharacterInfo GetCharacterInfo(string name)
        {
            foreach (CharacterInfo info in charactersInLevels)
            {
                if (info.name == name)
                {
                    return info;
                }
            }

            // Returns null when no entry has that name.
            return null;
        }
        [UnityEngine.Space(5)]
        public List<CharactersInMap> charactersInMap;
        
        public CharactersJson()
        {
            // Collects every direct or indirect subclass of AbstractCharacterSerializer found in
            // that class's assembly.
            Type[] typeList = Assembly.GetAssembly(type).GetTypes().Where(t => t.IsSubclassOf(type)).ToArray();
            // The table is rebuilt only when it is missing, empty or its size differs from the
            // subclass count. For example, with two subclasses and an existing two-entry table,
            // the table is reused as is.
            if (charactersAssembly == null || charactersAssembly.Count == 0 || charactersAssembly.Count != typeList.Length) {
                charactersAssembly = new Dictionary<string, string> ();
                for (int a = 0; a < typeList.Length; a++) {
                    charactersAssembly.Add(typeList[a].Name, typeList[a].AssemblyQualifiedName);
                }
            }
        }
    }

    [Serializable]
    public class CharacterInfo
    {
        public string name;

        [CharacterSerializer]
        public string actionType;


        [UnityEngine.Space(5)]
        public bool isInmortal;
        public bool needSelectTarget;
        public bool needMoveAroundCharacters;
        public bool needExpandBoard;
        public bool needThrowGraphicAtCharacter;
    }

    [Serializable]
    public class CharactersInMap
    {
        public string name;
        public string description;
        public string planet;
        public string icon;
        public List<CharactersInMapLevel> levels;
        [UnityEngine.HideInInspector]
        public FamilyRewards family = FamilyRewards.Character;
    }

    [Serializable]
    public class CharactersInMapLevel
    {
        public int totalXP;
        public List<int> missions;
        [PossibleRewards]
        public List<string> rewards;
    }

    [Serializable]
    public class CharactersMissions
    {
        public int totalXP;
        public List<int> missions;
        [PossibleRewards]
        public List<string> rewards;
    }
}
