/*
 * Shows a one- to three-character number as digit sprites, picking one of three sprite groups by
 * the string's length and hiding the other two. SetValue stores the string and redraws it. Awake
 * redraws whatever value is stored, so an unset value starts with every group hidden. Each
 * character is parsed on its own and used as an index into levelNumbers.
 */
using UnityEngine;

namespace ObnoNex.Maps.Bases
{
    public class NumberRenderer : MonoBehaviour
    {
        /// <summary>
        /// Indexed by digit value, so entry 0 is the sprite for 0 and entry 9 is the sprite for 9.
        /// </summary>
        public Sprite[] levelNumbers;

        [Space]
        public SpriteRenderer levelSingleDecimal;

        [Space]
        public SpriteRenderer levelDoubleFirstDecimal;
        public SpriteRenderer levelDoubleSecondDecimal;

        [Space]
        public SpriteRenderer levelTripleFirstDecimal;
        public SpriteRenderer levelTripleSecondDecimal;
        public SpriteRenderer levelTripleThirdDecimal;

        string m_value;

        /// <summary>
        /// A non-numeric character yields null, which leaves that digit's renderer without a
        /// sprite.
        /// </summary>
        Sprite GetSprite(string _value)
        {
            int value;
            if (int.TryParse(_value, out value))
            {
                return levelNumbers[value];
            }
            return null;
        }

        void Awake()
        {
            UpdateRenderValue();
        }

        public void Activate()
        {
            gameObject.SetActive(true);
        }

        public void Deactivate()
        {
            gameObject.SetActive(false);
        }

        public void SetValue(string value)
        {
            m_value = value;
            UpdateRenderValue();
        }

        private void UpdateRenderValue()
        {
            if (string.IsNullOrEmpty(m_value))
            {
                SetVisible(false, false, false);
            }
            else
            {
                // Strings longer than three characters match no branch and leave the current
                // visibility and sprites unchanged.
                if (m_value.Length == 1)
                {
                    SetVisible(true, false, false);
                }
                else if (m_value.Length == 2)
                {
                    // Example: "42" shows the two-digit group, with "4" in the first slot and "2"
                    // in the second.
                    SetVisible(false, true, false);
                }
                else if (m_value.Length == 3)
                {
                    SetVisible(false, false, true);
                }
            }
        }

        private void SetVisible(bool singleDigit, bool doubleDigit, bool tripleDigit)
        {
            // Each group is toggled before its sprites are set, so hidden groups keep their old
            // sprites but are not drawn.
            levelSingleDecimal.gameObject.SetActive(singleDigit);
            if (singleDigit)
            {
                levelSingleDecimal.sprite = GetSprite(m_value);
            }

            levelDoubleFirstDecimal.gameObject.SetActive(doubleDigit);
            levelDoubleSecondDecimal.gameObject.SetActive(doubleDigit);
            if (doubleDigit)
            {
                levelDoubleFirstDecimal.sprite = GetSprite(m_value.Substring(0, 1));
                levelDoubleSecondDecimal.sprite = GetSprite(m_value.Substring(1, 1));
            }

            levelTripleFirstDecimal.gameObject.SetActive(tripleDigit);
            levelTripleSecondDecimal.gameObject.SetActive(tripleDigit);
            levelTripleThirdDecimal.gameObject.SetActive(tripleDigit);
            if (tripleDigit)
            {
                levelTripleFirstDecimal.sprite = GetSprite(m_value.Substring(0, 1));
                levelTripleSecondDecimal.sprite = GetSprite(m_value.Substring(1, 1));
                levelTripleThirdDecimal.sprite = GetSprite(m_value.Substring(2, 1));
            }
        }
    }
}
