/*
 * Shows numbers of up to four characters as digit sprites placed over a world-space target. The
 * transform overload clears all four digit sprites and fills the first N from the text. It shifts
 * the anchor right for shorter numbers, then projects the target through camera3D into screen
 * space. The colour overload tints the digits before delegating to it, while the position overload
 * writes plain text to the TextMeshPro label instead.
 */
using System;
using UnityEngine;

namespace ObnoNex.UI
{
    public class SWFloatingLabel : FloatingLabel
    {

        public TMPro.TextMeshProUGUI myLabelpro;
        public Sprite[] levelNumbers;

        public SpriteRenderer myDigit01;
        public SpriteRenderer myDigit02;
        public SpriteRenderer myDigit03;
        public SpriteRenderer myDigit04;

        /// <summary>
        /// Caches components and hides the label until an EnableLabel call shows it.
        /// </summary>
        protected override void Awake()
        {
            if (myLabelpro == null)
            {
                myLabelpro = GetComponent<TMPro.TextMeshProUGUI>();
            }
            myRectTransform = GetComponent<RectTransform>();
            this.gameObject.SetActive(false);
        }

        public override void EnableLabel(string _text, Color _color, Transform _target, float _animTime = 1f, Sprite _sprite = null)
        {
            myDigit01.color = _color;
            myDigit02.color = _color;
            myDigit03.color = _color;
            myDigit04.color = _color;
            EnableLabel(_text, _target, _animTime, _sprite);
        }

        public override void EnableLabel(string _text, Transform _target, float _animTime = 1f, Sprite _sprite = null)
        {
            // Each missing digit shifts the anchor by this amount along x. For "42", two digits
            // give offset x = targetOffset.x + 0.18; four digits use targetOffset unchanged.
            float digitDistance = 0.09f;
            // Clearing first keeps slots beyond the text length empty when a shorter number
            // follows a longer one.
            myDigit01.sprite = myDigit02.sprite = myDigit03.sprite = myDigit04.sprite = null;
            Vector3 offset=Vector3.zero;
            // Empty texts and texts longer than four characters fall through with every digit
            // cleared and offset left at zero instead of targetOffset.
            switch(_text.Length)
            {
                case 1:          
                UpdateDigit01(_text);
                offset.Set(this.targetOffset.x + digitDistance * 3,this.targetOffset.y,this.targetOffset.z);
                break;
                
                case 2:          
                UpdateDigit02(_text);
                offset.Set(this.targetOffset.x + digitDistance * 2,this.targetOffset.y,this.targetOffset.z);
                break;
                
                case 3:     
                UpdateDigit03(_text);
                offset.Set(this.targetOffset.x + digitDistance ,this.targetOffset.y,this.targetOffset.z);
                break;
                
                case 4:
                UpdateDigit04(_text);     
                offset=this.targetOffset;
                break;
            }

            Vector3 _uiPosition = camera3D.WorldToViewportPoint(_target.position + offset);
            myRectTransform.position = ViewportToScreenPoint(_uiPosition);
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// Each UpdateDigitN fills slot N and calls the one before it, so UpdateDigit03("705") sets
        /// slots 1 to 3 to 7, 0 and 5.
        /// </summary>
        void UpdateDigit01(string text)
        {
            myDigit01.sprite = GetSprite(text[0].ToString());
        }

        void UpdateDigit02(string text)
        {
            UpdateDigit01(text);
            myDigit02.sprite = GetSprite(text[1].ToString());
        }

        void UpdateDigit03(string text)
        {
            UpdateDigit02(text);
            myDigit03.sprite = GetSprite(text[2].ToString());
        }

        void UpdateDigit04(string text)
        {
            UpdateDigit03(text);
            myDigit04.sprite = GetSprite(text[3].ToString());
        }

        public override void EnableLabel(string _text, Vector3 _uiPosition, float _animTime = 1f, Sprite _sprite = null)
        {
            myLabelpro.text = _text;
            myRectTransform.position = _uiPosition;
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// A digit character parses to 0-9 and indexes levelNumbers directly, so that array needs
        /// at least ten sprites. Non-digit characters give null and leave that slot blank.
        /// </summary>
        private Sprite GetSprite(string _value)
        {
            int result;
            if (Int32.TryParse(_value, out result))
            {
                return levelNumbers[result];
            }
            return null;
        }
    }
}
