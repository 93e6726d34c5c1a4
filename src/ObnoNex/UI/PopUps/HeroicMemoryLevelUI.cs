/*
 * Configures one heroic-memory level entry. It shows either a key counter or an achieved icon,
 * instantiates the level's icon prefab under imageTransform with a matching lock state, and sets
 * the localized title.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using ObnoNex.blackBoard;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ObnoNex.UI.PopUps
{
    public class HeroicMemoryLevelUI : MonoBehaviour
    {

        public TextMeshProUGUI title;
        public TextMeshProUGUI counter;
        public Image achievedIcon;
        public RectTransform imageTransform;

        public void Configure(int gotKeys, int keysToUnlockThis, string _levelName, GameObject prefab)
        {
            // Keys are clamped to the range 0 to keysToUnlockThis. For example, 5 keys against 3
            // needed becomes 3/3 and unlocked, while -1 becomes 0/3 and locked.
            var gotKeys01 = Mathf.Clamp(gotKeys, 0, keysToUnlockThis);
            bool locked = gotKeys01 < keysToUnlockThis;

            counter.text = gotKeys01 + "/" + keysToUnlockThis;
            // The achieved icon and the counter are always in opposite states: the counter shows
            // only while the level is locked.
            achievedIcon.gameObject.SetActive(gotKeys01 >= keysToUnlockThis);
            counter.gameObject.SetActive(locked);

            // The copy is created unparented and then reparented. Its scale and rect values are
            // then copied from the prefab so they match it under the new parent.
            var go = GameObject.Instantiate(prefab);
            go.transform.SetParent(imageTransform);
            go.transform.localScale = Vector3.one;
            ((RectTransform)go.transform).anchoredPosition3D = ((RectTransform)prefab.transform).anchoredPosition3D;
            ((RectTransform)go.transform).sizeDelta = ((RectTransform)prefab.transform).sizeDelta;

            // The prefab must have a HeroicMemoryLevelUIIcon component, because Lock and Unlock
            // are called on it without a null check.
            var heroicMemoryLevelUIIcons = go.GetComponent<HeroicMemoryLevelUIIcon>();

            if (locked)
            {
                heroicMemoryLevelUIIcons.Lock();
            }
            else {
                heroicMemoryLevelUIIcons.Unlock();
            }

            title.text = Singleton<DordaTo>.Instance.localization.Get(_levelName);
        }
    }


}
