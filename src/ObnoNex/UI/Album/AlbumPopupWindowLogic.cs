/*
 * Builds the album data and handles the popup's buttons. LoadData walks all chapter names, keeps a
 * chapter only when its album atlas is excluded from bundles or a PlayerPrefs flag under the
 * bundle key is 1, and turns each kept chapter's character mission info into AlbumCharacterData
 * with an icon state. It also holds the album sprite array searched by reward tiles and the flag
 * that blocks card interaction.
 */
namespace ObnoNex.UI.Album
{
    using System.Collections.Generic;
    
    using UnityEngine;

    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.Missions.Data;
    using ObnoNex.UI.Windows;
    using System.Linq;

     /// <summary>
    /// Album popup window logic.
    /// </summary>
    public class AlbumPopupWindowLogic : RenneZoWindowLogic
    {
        // Variables
        public Sprite[] albumSprite;


        private const string ALBUM_BUNDLE_KEY = "textures/album/{0}";

        /// <summary>
        /// Read by every card's tap, press and release handlers; while true they return at once.
        /// </summary>
        public bool DisableCardInteraction = false;
       
        public List<AlbumChapterInfo> LoadData()
        {
            List<AlbumChapterInfo> albumChapterInfoList = new List<AlbumChapterInfo>();

            LoadChapterInfos(albumChapterInfoList);                     

            return albumChapterInfoList;
        }

        private void LoadChapterInfos(List<AlbumChapterInfo> albumChapterInfoList)
        {
            string[] chaptersArray = DordaTo.Instance.missionsManager.missionsDataController.GetAllChapterNames().ToArray();
            
            int length = chaptersArray.Length;
            string bundle = string.Empty;
             AlbumChapterInfo albumChapterInfo;
            for (int i = 0; i < length; i++)
            {
                // E.g. chapter Forest gives the key textures/album/forest, which serves both as
                // the atlas check and as the PlayerPrefs key.
                bundle = string.Format(ALBUM_BUNDLE_KEY, chaptersArray[i].ToLower());

                if (DordaTo.Instance.configuration.
                                assetBundles.IsAtlasExcluded(bundle))
                {
                    // Excluded chapters are always listed and carry no bundle name.
                    albumChapterInfo = new AlbumChapterInfo(chaptersArray[i], string.Empty, true);
                }
                else if (PlayerPrefs.GetInt(bundle, 0) == 1)
                {
                    albumChapterInfo = new AlbumChapterInfo(chaptersArray[i], bundle, false);
                }
                else
                {
                    // Chapters whose flag is not 1 are left out entirely, with no entry and no
                    // characters.
                    continue;
                }

                albumChapterInfoList.Add(albumChapterInfo);

                LoadAlbumChapterInfo(albumChapterInfo);
            }
        }

        private void LoadAlbumChapterInfo(AlbumChapterInfo albumChapterInfo)
        {
            // Characters are added in the order the controller returns them, which is the order
            // cards are placed.
            List<CharacterMissionsInfoData> charactersInfo = DordaTo.Instance.missionsManager.missionsDataController.GetCharactersInfoForChapter(albumChapterInfo.chapter);
            int length = charactersInfo.Count;

            // Copies display name, key, chapter, activation text, XP and level; name holds the
            // characterKey, which cards use for asset names.
            AlbumCharacterData albumCharacterData = null;
            for (int i = 0; i < length; i++)
            {
                albumCharacterData = new AlbumCharacterData();
                albumCharacterData.nameToShow = charactersInfo[i].nameToShow;
                albumCharacterData.name = charactersInfo[i].characterKey;
                albumCharacterData.chapter = albumChapterInfo.chapter;
                albumCharacterData.textForActivate = charactersInfo[i].textForActivate;
                albumCharacterData.currentXP = charactersInfo[i].currentXP;
                albumCharacterData.totalXP = charactersInfo[i].totalXP;
                albumCharacterData.level = charactersInfo[i].level;

                // Mission states map to locked and unlocked; every other state becomes unknown.
                switch(charactersInfo[i].state)
                {
                    case CharacterMissionsState.LOCKED:
                        albumCharacterData.iconState = AlbumCharacterData.IconState.locked;

                        break;
                    case CharacterMissionsState.UNLOCKED:
                        albumCharacterData.iconState = AlbumCharacterData.IconState.unlocked;

                        break;
                    default:
                        albumCharacterData.iconState = AlbumCharacterData.IconState.unknown;
                        break;
                }

                albumChapterInfo.albumCharacterDataList.Add(albumCharacterData);
            }
        }

      
        /// <summary>
        /// Finds the card for a character by chapter and key name through the configurator's list;
        /// returns null when either is not found or the card has not been created yet.
        /// </summary>
        private AlbumCharacterItem GetAlbumCharacterData(string name, string chapter)
        {
            List<AlbumChapterInfo> albumChapterInfoList = (Window.WindowViewConfigurator as AlbumPopupWindowConfigurator).albumChapterInfoList;

            int chaptersCount = albumChapterInfoList.Count;
            int characterCount = 0;
            for (int i = 0; i < chaptersCount; i++)
            {
                if (albumChapterInfoList[i].chapter == chapter)
                {
                    characterCount = albumChapterInfoList[i].albumCharacterDataList.Count;
                    for (int j = 0; j < characterCount; j++)
                    {
                        if (albumChapterInfoList[i].albumCharacterDataList[j].name == name)
                        {
                            return albumChapterInfoList[i].albumCharacterDataList[j].albumCharacterItem;
                        }
                    }
                }
            }

            return null;
        }

        public void ShowInfo()
        {
            // Opens the mission cycle popup with no configuration.
            WindowManager.Instance.NavigateTo(WindowId.MissionCyclePopup, null, NavigationActionPriority.ExecuteWhenReady);
        }


        public void BackButton()
        {
            WindowManager.Instance.Back(true, NavigationActionPriority.ExecuteIfReady);
        }

        /// <summary>
        /// Per-chapter data; the parameterless constructor guarantees an empty key text and
        /// character list, and the three-argument one chains to it.
        /// </summary>
        public class AlbumChapterInfo
        {
            // Chapter's name.
            public string chapter;
            // Character's origin.
            public string keyText;
            public string bundle;
            public bool isExcluded;

            public List<AlbumCharacterData> albumCharacterDataList;


            public AlbumChapterInfo()
            {
                this.keyText = string.Empty;
                this.albumCharacterDataList = new List<AlbumCharacterData>();
            }

            public AlbumChapterInfo(string chapter, string bundle, bool isExcluded) : this()
            {
                this.chapter = chapter;
                this.bundle = bundle;
                this.isExcluded = isExcluded;
            }
        }
    }
}
