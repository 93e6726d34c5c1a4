/*
 * Fills a reward tier's containers, one reward per index: chests and plain items get a sprite
 * found by name in the album sprite array, while character rewards load a portrait and instantiate
 * a character card inside their container. The wasOpened flag picks open or closed chest art and
 * the locked or unlocked look of character cards.
 */
namespace ObnoNex.UI.Album
{
    using System.Collections;
    using System.Collections.Generic;

    using UnityEngine;
    using UnityEngine.UI;

    using Core.Json;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.RewardsSystem;
    using ObnoNex.UI.Windows;
    using ObnoNex.Utils;

    
    public class AlbumDetailItem : MonoBehaviour
    {
        // References
        [Header("References")]
        [Space(5)]      public Image[] containers;
        // Private.
        private Sprite[] albumSprite;

        private bool wasOpened;
        private const string OPEN_POSTFIX = "_open";
        private const string CLOSE_POSTFIX = "_close";
        private const string ALBUM_PREFIX = "SW_Album_Reward_";
        private const string ALBUM_DETAIL_CHARACTER = "AlbumDetailItem_Character";

         

        public void InitComponent(List<Reward> rewards, Sprite[] albumSprite, bool wasOpened)
        {
           

            // Reward i goes into containers[i], so the prefab needs at least as many containers as
            // rewards.
            if (rewards.Count > containers.Length)
            {
                Debug.LogError("Hay más recompensas que containers");
            }
            // A null array keeps whatever sprite array was set before.
            if(albumSprite != null)
            {
                this.albumSprite = albumSprite;
            }
            // Set before the loop because chest names and character cards read it.
            this.wasOpened = wasOpened;
            int count = rewards.Count;
            for(int i = 0; i < count; i++)
            {
                // Families are matched as exact strings; anything other than Chest or Character is
                // treated as a plain item.
                switch (rewards[i].family)
                {
                    case "Chest":
                        SetChest(rewards[i],i);
                        break;
                    case "Character":
                        // Character rewards load asynchronously, so their cards may appear after
                        // InitComponent returns.
                        StartCoroutine(SetCharacter(rewards[i], i));
                        
                        break;
                    default:
                        SetItem(rewards[i], i);
                        break;
                }
              
            }
           
        }

        private void SetChest(Reward reward, int index)
        {
            BoxesJson box = DordaTo.Instance.itemController.GetBox(reward.name);

            // E.g. a box with prefabName Gold and wasOpened false is looked up as
            // SW_Album_Reward_Gold_close.png.
            string albumChestName = string.Format("{0}{1}{2}{3}", ALBUM_PREFIX, box.prefabName, wasOpened ? OPEN_POSTFIX : CLOSE_POSTFIX, ".png");
            containers[index].sprite = GetAlbumSpriteFromAtlas(albumChestName);
        }


        private IEnumerator SetCharacter(Reward reward, int index)
        {
           
            // Same naming as the album card: the lowercased chapter forms the bundle path and the
            // reward name suffixes the portrait name.
            string bundle = "textures/album/" + reward.chapterName.ToLower();
            string characterName = "SW_Album_Character_" + reward.name;

            bool isBundleExcluded = DordaTo.Instance.configuration.
                            assetBundles.IsAtlasExcluded(bundle);

            Sprite characterSprite = null;
            // The container's own image is hidden; the instantiated card child shows the portrait
            // instead.
            containers[index].enabled = false;
            if (isBundleExcluded)
            {               
                characterSprite = Resources.Load<Sprite>(characterName);
                CreateCard(index, characterSprite); 
                
            }
            else
            {
               
                yield return StartCoroutine(RenneZoUtils.Instance.WaitGetAssetFromBundleAsync<Texture2D>(bundle, characterName, sp =>
                {
                    // A missing texture only logs, leaving the container hidden and empty.
                    if (sp != null)
                    {
                        characterSprite = Sprite.Create(sp, new Rect(0, 0, sp.width, sp.height), new Vector2(0.5f, 0.5f));
                        CreateCard(index, characterSprite);
                    }
                    else
                    {
                        Debug.LogError("No se ha podido cargar el portrait de " + characterName);
                    }
                    
                }));

            }
            

        }

        private void CreateCard(int index, Sprite characterSprite)
        {
            GameObject goPrefab = Resources.Load<GameObject>(ALBUM_DETAIL_CHARACTER);

            // Instantiated as a child of the container, then given the prefab's anchored position,
            // size and scale.
            GameObject go = Instantiate(goPrefab, containers[index].transform);
            AlbumDetailCharacterItem albumDetailCharacterItem = (AlbumDetailCharacterItem)go.GetComponent<AlbumDetailCharacterItem>();
            albumDetailCharacterItem.InitComponent(characterSprite, wasOpened);
            
            (go.transform as RectTransform).anchoredPosition3D = (goPrefab.transform as RectTransform).anchoredPosition3D;
            (go.transform as RectTransform).sizeDelta = (goPrefab.transform as RectTransform).sizeDelta;
            (go.transform as RectTransform).localScale = (goPrefab.transform as RectTransform).localScale;

        }

        private void SetItem(Reward reward, int index)
        {
            // E.g. a reward named Coins is looked up as SW_Album_Reward_Coins.png.
            string albumItemName = string.Format("{0}{1}{2}",ALBUM_PREFIX, reward.name,".png");
            containers[index].sprite = GetAlbumSpriteFromAtlas(albumItemName);
        }

        /// <summary>
        /// Linear search that skips null entries and returns the first sprite whose name matches
        /// exactly, or null when none does.
        /// </summary>
        public Sprite GetAlbumSpriteFromAtlas(string name)
        {

            for(int i = 0; i < albumSprite.Length; i++)
            {
                if(albumSprite[i] == null)
                {
                    continue;
                }
                if (albumSprite[i].name == name)
                {
                    return albumSprite[i];
                }
            }

            return null;
        }
    }
}
