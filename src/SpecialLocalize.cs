/*
 * Extends Localize by overriding GetTranslation, so Translate and TranslateKey write decorated
 * text. The lowercased key is looked up, and then an optional prefix, suffix, upper-casing and
 * colour tag are applied in that order.
 */
using UnityEngine;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

public class SpecialLocalize : Localize {

    public bool platformDependant;
    public string keyCursor;
    public bool addPrefix;
    public string prefix;
    public bool addSufix;
    public string sufix;
    public bool capitalize;
    public string colorrgbaInHex;
    public bool changeColor;

    #region Functions

    /// <summary>
    /// Returns the translation of the key with the optional prefix, suffix, capitalization and color.
    /// </summary>
    /// <param name="key">Key.</param>
    public override string GetTranslation(string key)
    {
        string finalValue = string.Empty;
        // Both branches run the same lowercased lookup, so platformDependant does not change the
        // result.
        if(!platformDependant)
        {
            finalValue = DordaTo.Instance.localization.Get (key.ToLowerInvariant());
        }
        else
        {            
            finalValue = DordaTo.Instance.localization.Get (key.ToLowerInvariant());
        }

        if (addPrefix && !string.IsNullOrEmpty(prefix))
        {
            finalValue = prefix + finalValue;
        }

        if (addSufix && !string.IsNullOrEmpty(sufix))
        {
            finalValue += sufix;
        }

        // Upper-casing follows the prefix and suffix, so prefix "x", suffix "!" and a value of
        // "go" give "XGO!", and it comes before the colour tag, which is never upper-cased.
        if (capitalize)
        {
            finalValue = finalValue.ToUpperInvariant ();
        }

        if (changeColor)
        {
            if (myText != null) {
                // Translate calls GetTextComponent before this, so myText is set when the label
                // uses legacy Text; other components get the tag without this switch.
                myText.supportRichText = true;
            }
            finalValue = "<color=#" + colorrgbaInHex + ">" + finalValue + "</color>";
        }

        return finalValue;
    }
    #endregion Functions
}
