/*
 * Character type that collects several tile pairs, each with its own recipe offset at the same
 * index. After the shared fields are read, it converts the 'destroyTilePairs' array, then either
 * converts 'recipeOffsets' or creates one default offset per pair. While the application is
 * playing, every medium offset still at -999 takes the expert-tier offset from the progression
 * configuration of the DordaTo singleton.
 */
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

namespace Core.Json.Levels.CharactersSerializer
{
    [Serializable]
    public class CharacterMultipleCollectSerializer : AbstractCharacterSerializer
    {
        public List<DestroyTilesPair> destroyTilePairs;
        public List<CharactersRecipesOffset> recipeOffsets;

        public CharacterMultipleCollectSerializer()
        {
            destroyTilePairs = new List<DestroyTilesPair>();
            recipeOffsets = new List<CharactersRecipesOffset>();
        }

        public override AbstractCharacterSerializer Deserialize(object characterCollectSerializer, CharacterInfo info, object thumbnailsPath)
        {
            newCharacter = new CharacterMultipleCollectSerializer();
            DeserializeGenericInfo(characterCollectSerializer, info);

            var myChangeType = newCharacter as CharacterMultipleCollectSerializer;

            // The key must exist or the indexer throws. If the value is not an array of
            // dictionaries, the list stays the empty one created by the constructor.
            System.Collections.Generic.Dictionary<string, object>[] destroyTilePair =
                characterDictionary["destroyTilePairs"] as System.Collections.Generic.Dictionary<string, object>[];
            if (destroyTilePair != null)
            {
                myChangeType.destroyTilePairs = new List<DestroyTilesPair>();

                for (int i = 0; i < destroyTilePair.Length; i++)
                {
                    myChangeType.destroyTilePairs.Add(
                        DestroyTilesPairDeserializer.Execute(
                            destroyTilePair[i],
                            thumbnailsPath
                        )
                    );
                }
            }

            // When the key is present, its array is taken as given and its length is not matched
            // against the tile pairs.
            if (characterDictionary.ContainsKey("recipeOffsets"))
            {
                System.Collections.Generic.Dictionary<string, object>[] recipeOffsetsArray =
                    characterDictionary["recipeOffsets"] as System.Collections.Generic.Dictionary<string, object>[];
                
                if (recipeOffsetsArray != null)
                {
                    myChangeType.recipeOffsets = new List<CharactersRecipesOffset>();

                    for (int i = 0; i < recipeOffsetsArray.Length; i++)
                    {
                        myChangeType.recipeOffsets.Add(
                            CharactersRecipesOffset.Deserialize(
                                recipeOffsetsArray[i]
                            )
                        );
                    }
                }
            }
            else
            {
                // Without the key, one default offset is added per tile pair so that indexes line
                // up. For example, three pairs give three offsets of -999/-999.
                myChangeType.recipeOffsets = new List<CharactersRecipesOffset>();
                for (int i = 0; i < myChangeType.destroyTilePairs.Count; i++)
                {
                    myChangeType.recipeOffsets.Add(new CharactersRecipesOffset());
                }
            }

            if (Application.isPlaying)
            {
                // Continuing the example above, while playing each of the three medium offsets
                // becomes expertTierCharactersOffset, and the hard offsets stay -999.
                for (int i = 0; i < myChangeType.recipeOffsets.Count; i++)
                {
                    if (myChangeType.recipeOffsets[i].mediumOffset == -999)
                    {
                        myChangeType.recipeOffsets[i].mediumOffset =
                            Singleton<DordaTo>.Instance.configuration.progression.ProgressionData.expertTierCharactersOffset;
                    }
                }
            }

            return myChangeType;
        }
    }
}
