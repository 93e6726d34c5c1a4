/*
 * Draws a "progress/target" pair, each part up to two digits, with digit sprites. SetValue stores
 * the text and redraws it; Awake draws any value already set, and an empty value hides all four
 * digit renderers. The text is split on '/', or on a backslash when there is no slash, and each
 * half drives its own pair of digit renderers.
 */
using UnityEngine;

namespace ObnoNex.Maps.Bases {
    public class NumberProgressRenderer : MonoBehaviour {

        public Sprite[] levelNumbers;
        public SpriteRenderer levelProgressFirstDecimal;
        public SpriteRenderer levelProgressSecondDecimal;
        public SpriteRenderer levelSeparator;
        public SpriteRenderer levelTargetFirstDecimal;
        public SpriteRenderer levelTargetSecondDecimal;

        private string m_value;

        #region PRIVATE
        private void Awake()
        {
            UpdateRenderValue();
        }
        #endregion

        #region PUBLIC
        public void Activate()
        {
            this.gameObject.SetActive(true);
        }
        public void Deactivate()
        {
            this.gameObject.SetActive(false);
        }
        public void SetValue(string value)
        {
            m_value = value;
            UpdateRenderValue();
        }
        #endregion

        #region AUX
        private void UpdateRenderValue()
        {
            
            if (string.IsNullOrEmpty(m_value))
            {
                levelProgressFirstDecimal.gameObject.SetActive(false);
                levelProgressSecondDecimal.gameObject.SetActive(false);
                levelTargetFirstDecimal.gameObject.SetActive(false);
                levelTargetSecondDecimal.gameObject.SetActive(false);
            }
            else
            {
                // Example: "3/12" splits into "3" and "12", so progress shows one digit and the
                // target shows two.
                string[] splitedText = m_value.Split('/');
                if (splitedText.Length == 1)
                {
                    splitedText = m_value.Split('\\');
                }
                SetVisible(splitedText[0], levelProgressFirstDecimal, levelProgressSecondDecimal);
                SetVisible(splitedText[1], levelTargetFirstDecimal, levelTargetSecondDecimal);
            }
        }

        /// <summary>
        /// Only the first two characters are shown, so "123" displays as "12".
        /// </summary>
        private void SetVisible(string value, SpriteRenderer firstDecimal, SpriteRenderer secondDecimal)
        {
            firstDecimal.gameObject.SetActive(true);
            if (value.Length == 1)
            {
                secondDecimal.gameObject.SetActive(false);
                firstDecimal.sprite = GetSprite(value);
            }
            else
            {
                secondDecimal.gameObject.SetActive(true);
                firstDecimal.sprite = GetSprite(value.Substring(0, 1));
                secondDecimal.sprite = GetSprite(value.Substring(1, 1));
            }
        }

        /// <summary>
        /// levelNumbers is indexed by the digit's value, so entry i must hold the sprite for digit
        /// i. A non-numeric character returns null, which leaves that renderer without a sprite.
        /// </summary>
        private Sprite GetSprite(string _value)
        {
            int valueInt;
            if (int.TryParse(_value, out valueInt))
            {
                return levelNumbers[valueInt];
            }
            return null;
        }
        #endregion
    }
}
