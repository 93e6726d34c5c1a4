/*
 * Character type that collects one tile pair. After the shared fields are read, it deserializes
 * destroyTilePair and an optional recipe offset. While the application is playing, it also
 * resolves a thumbnail sprite for the pair's tile type and fills an unset medium offset from the
 * progression configuration, both through the DordaTo singleton. In the editor those two steps are
 * skipped.
 */
using System;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

namespace Core.Json.Levels.CharactersSerializer
{
    [Serializable]
    public class CharacterCollectSerializer : AbstractCharacterSerializer
    {
        public DestroyTilesPair destroyTilePair;
        public CharactersRecipesOffset recipeOffset;
        public CharacterCollectSerializer() : base()
        {
            destroyTilePair = new DestroyTilesPair();
            recipeOffset = new CharactersRecipesOffset();
        }

        public override AbstractCharacterSerializer Deserialize(object characterCollectSerializer, CharacterInfo info, object thumbnailsPath)
        {
            newCharacter = new CharacterCollectSerializer();
            DeserializeGenericInfo(characterCollectSerializer, info);


            string spriteName = String.Empty;
            var myChangeType = newCharacter as CharacterCollectSerializer;
            // 'destroyTilePair' must be present in the dictionary, or the lookup throws.
            myChangeType.destroyTilePair =
                DestroyTilesPairDeserializer.Execute(
                    characterDictionary["destroyTilePair"],
                    thumbnailsPath
                );

            if (Application.isPlaying)
            {
                spriteName = Singleton<DordaTo>.Instance.configuration.settings.GetSpriteNameFromTile(
                        myChangeType.destroyTilePair.tileType
                        );

                // An empty sprite name leaves the thumbnail as the deserializer set it.
                if (spriteName != String.Empty)
                {
                    myChangeType.destroyTilePair.specificTileThumbnail = Singleton<DordaTo>.Instance.atlasLoader.GetGameSpriteFromAtlas(
                        spriteName
                    );
                }
            }

            if (characterDictionary.ContainsKey("recipeOffset"))
            {
                myChangeType.recipeOffset = CharactersRecipesOffset.Deserialize(characterDictionary["recipeOffset"]);
            }
            else
            {
                // A missing key gives both offsets the unset value -999.
                myChangeType.recipeOffset = new CharactersRecipesOffset();
            }

            if (Application.isPlaying)
            {
                // -999 is the unset value set by CharactersRecipesOffset's constructor. Only
                // mediumOffset is replaced here; hardOffset keeps -999.
                if (myChangeType.recipeOffset.mediumOffset == -999)
                {
                    myChangeType.recipeOffset.mediumOffset = Singleton<DordaTo>.Instance.configuration
                        .progression.ProgressionData.expertTierCharactersOffset;
                }
            }

            return myChangeType;
        }
    }
}
