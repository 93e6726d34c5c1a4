/*
 * Builds the album grid in two passes: StaticConfigure loads the chapter data from the window
 * logic and adds one layout placeholder per character, then Update starts InitPopup once, which
 * replaces those placeholders with real character cards one at a time, waiting timeBetweenCards
 * before each. Each card gets its data and is stored back on that data, so the window logic can
 * find cards by chapter and name. OnConfigured is raised after the last card is placed.
 */
namespace ObnoNex.UI.Album
{
    using System.Collections.Generic;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.UI;

    using ObnoNex.UI.Windows;
    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.Utils;
    

    /// <summary>
    /// Album popup window configurator.
    /// </summary>
    public class AlbumPopupWindowConfigurator : WindowViewConfigurator
    {
        // Public.
        public static System.Action OnConfigured;

        [Header("References")]
        public GameObject chapterGO;
        public GameObject characterGO;
        public Button backButton;

        [Header("Containers")]
        public RectTransform chapterContent;

        [Header("Settings")]
        public float timeBetweenCards;

        // Private.
        private bool isConfigured = false;
        /// <summary>
        /// Together with isConfigured, lets Update start InitPopup exactly once after
        /// StaticConfigure.
        /// </summary>
        private bool isLaunched = false;

        private List<GameObject> placeholders = new List<GameObject>();

        /// <summary>
        /// Filled by StaticConfigure and read by InitPopup and by the window logic's card lookup.
        /// </summary>
        public List<AlbumPopupWindowLogic.AlbumChapterInfo> albumChapterInfoList { get; private set; }

        /// <summary>
        /// Dynamics the configure.
        /// </summary>
        /// <param name="configuration">Configuration.</param>
        protected override void DynamicConfigure(WindowViewConfiguration configuration)
        {
           
        }

        /// <summary>
        /// Statics the configure.
        /// </summary>
        protected internal override void StaticConfigure()
        {
            albumChapterInfoList = (Window.WindowLogic as AlbumPopupWindowLogic).LoadData();

            int chaptersCount = albumChapterInfoList.Count;
            int characterCount = 0;
            for (int i = 0; i < chaptersCount; i++)
            {
                characterCount = albumChapterInfoList[i].albumCharacterDataList.Count;
                for (int j = 0; j < characterCount; j++)
                {
                    // E.g. two chapters with 3 and 2 characters add 5 placeholders, matching the 5
                    // cards InitPopup later creates.
                    AddLayoutPlaceholder();
                }
            }


            isConfigured = true;
        }

        private void Update()
        {
            if (isConfigured && !isLaunched)
            {

                isLaunched = true;
                
                StartCoroutine(InitPopup());
            }
        }

        private void AddLayoutPlaceholder()
        {
            // Each placeholder is loaded from Resources by name and parented under chapterContent.
            GameObject placeholder =  RenneZoUtils.Instance.SetAsChild(Resources.Load("AlbumCharacterItemLayoutPlaceholder") as GameObject, chapterContent, "AlbumCharacterItemLayoutPlaceholder");
            placeholders.Add(placeholder);
        }

        /// <summary>
        /// Replaces the layout placeholders with the character cards, one at a time.
        /// </summary>
        /// <returns>The coroutine.</returns>
        private IEnumerator InitPopup()
        {
            // One WaitForSeconds is built and yielded before every card.
            WaitForSeconds timer = new WaitForSeconds(timeBetweenCards);

          
            int chaptersCount = albumChapterInfoList.Count;
            int characterCount = 0;
            for (int i = 0; i < chaptersCount; i++)
            {
                characterCount = albumChapterInfoList[i].albumCharacterDataList.Count;
                for (int j = 0; j < characterCount; j++)
                {
                    yield return timer;

                    int siblingIndex = 0;
                    // Takes the first remaining placeholder, so cards fill the grid in data order;
                    // with none left the card goes to index 0.
                    if (placeholders.Count > 0)
                    {
                        GameObject placeholder = placeholders[0];
                        siblingIndex = placeholder.transform.GetSiblingIndex();
                        placeholders.Remove(placeholder);
                        Destroy(placeholder);
                    }

                    GameObject instancedCharacter = RenneZoUtils.Instance.SetAsChild(characterGO, chapterContent, null);
                    // The card takes the placeholder's position in chapterContent so the layout
                    // does not shift.
                    instancedCharacter.transform.SetSiblingIndex(siblingIndex);
                    AlbumCharacterItem albumCharacterItem = instancedCharacter.GetComponent<AlbumCharacterItem>();
                    albumCharacterItem.InitComponent(albumChapterInfoList[i].albumCharacterDataList[j], characterGO.transform);
                    // Back reference used by the window logic to find the card for a character.
                    albumChapterInfoList[i].albumCharacterDataList[j].albumCharacterItem = albumCharacterItem;
                }
            }

            // OnConfigured is static, so its handlers are shared by every instance; it is raised
            // after every card is created, though their art may still be loading.
            if (OnConfigured != null)
                OnConfigured();
        }
    }
}
