/*
 * Shows one character reward card as locked or unlocked and sets its portrait. Each missing
 * reference only logs an error and is skipped, so the other parts are still applied.
 */
namespace ObnoNex.UI.Album
{
    using UnityEngine;
    using UnityEngine.UI;

    using ElmeNex.Core.Utils;
    using ObnoNex.AppManager;
    using ObnoNex.RewardsSystem;
    using ObnoNex.UI.Windows;
    using ObnoNex.Utils;

    
    public class AlbumDetailCharacterItem : MonoBehaviour
    {
        // References
        [Header("References")]
        public GameObject lockedGo;
        public GameObject unLockedGo;

        [Space(5)]
        public Image portrait;

         
        public void InitComponent(Sprite portrait, bool isUnlocked)
        {
           

           if(unLockedGo == null)
            {
                Debug.LogError("[AlbumDetailCharacterItem] Not configured unlocked");
            }
           else
            {
                // With both objects assigned, exactly one is active: unlocked for true, locked for
                // false.
                unLockedGo.SetActive(isUnlocked);
            }

            if (lockedGo == null)
            {
                Debug.LogError("[AlbumDetailCharacterItem] Not configured locked");
            }
            else
            {
                lockedGo.SetActive(!isUnlocked);
            }

            if (this.portrait == null)
            {
                Debug.LogError("[AlbumDetailCharacterItem] Not configured portrait");
            }
            else
            {
                // The portrait is set in both states.
                this.portrait.sprite= portrait;
            }

        }

    }
}
