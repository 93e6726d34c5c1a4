/*
 * Shows a character reward's card by setting its localized header and its icon sprite.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

namespace ObnoNex.RewardsSystem.Rewards
{
    public class CharacterReward : BaseReward
    {
        private const string TEXT_PREFIX = "album_character_card_header_";

        [Space(5)]
        [Header("References")]
        public SpriteRenderer icon;
        public LocalizeNonRomanicSelector3D nameText;

        public void InitComponent(string name, Sprite sprite)
        {
            // A name of "Hero" looks up the key album_character_card_header_hero.
            nameText.text = Singleton<DordaTo>.Instance.localization.Get(TEXT_PREFIX + name.ToLower());
            icon.sprite = sprite;
        }
    }
}
