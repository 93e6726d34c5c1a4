using System;
using UnityEngine;
using UnityEngine.UI;

using TMPro;
using ObnoNex.AppManager;
using ElmeNex.Core.Utils;

/// <summary>
/// Localize.cs
///
/// Attach it to a GameObject that holds a text component (Text, TextMesh,
/// TextMeshProUGUI, TextMeshPro or LocalizeNonRomanicSelector). The text is
/// replaced by the translation of the key. Make sure you keep your localization keys consistent.
///
/// </summary>

 public class Localize : MonoBehaviour
 {
    #region fields

    /// <summary>
    /// Localization key.
    /// </summary>
    [Header("Data")]

    public string key;

    [Header("Settings")]
    public bool isNonRomanic;

    // Whether the localization has been set at least once.
    protected bool mTranslated = false;

    protected Text myText;
    protected TextMeshProUGUI myTextMeshProUGUI;
    protected TextMesh myTextMesh;
    protected TextMeshPro myTextMeshPro;
    protected LocalizeNonRomanicSelector myLocalizeNonRomanicSelector;

    private bool isDordaToRegistered = false;
    private bool textIsRomanic = true;
    #endregion

    #region Hooks

    /// <summary>
    /// Translate the key
    /// </summary>
    private void Start ()
    {
        // If the manager is not ready yet, translation waits for its ready event instead.
        if (DordaTo.IsInstanceValid && DordaTo.isReady)
        {
            textIsRomanic = DordaTo.Instance.localization.IsRomanic;

            // A label meant only for non-Latin scripts is hidden whenever the current language
            // uses Latin letters.
            if (textIsRomanic && isNonRomanic)
            {
                gameObject.SetActive (false);
            }else{
                Translate();
            }
        }
        else
        {
            isDordaToRegistered = true;
            // The registration flag makes OnDestroy unsubscribe only when this component actually
            // subscribed.
            DordaTo.OnDordaToReady += HandleOnDordaToReady;
            DordaTo.Instance.InitDordaTo ();
        }
    }

    private void OnDestroy()
    {
        if (isDordaToRegistered)
        {
            DordaTo.OnDordaToReady -= HandleOnDordaToReady;
        }
    }

    private void HandleOnDordaToReady ()
    {        
        textIsRomanic = DordaTo.Instance.localization.IsRomanic;

        if (textIsRomanic && isNonRomanic) 
        {
            gameObject.SetActive (false);
        }
        else
        {
            Translate();
        }
    }

    #endregion Hooks

    #region Functions

    /// <summary>
    /// The order matters because the first component found is the one that receives the text.
    /// </summary>
    private bool GetTextComponent ()
    {
        myText = GetComponent<Text> ();
        if (myText != null) {            
            return true;
        }

        myTextMesh = GetComponent<TextMesh> ();
        if (myTextMesh != null) {            
            return true;
        }

        // For non-Latin languages, only the legacy Text and TextMesh components and the non-romanic
        // selector are used; TextMesh Pro labels are hidden instead.
        if(!textIsRomanic)
        {
            myLocalizeNonRomanicSelector = GetComponent<LocalizeNonRomanicSelector> ();
            if (myLocalizeNonRomanicSelector != null) {
                return true;
            }
            gameObject.SetActive (false);           
            return false;
        }

        myTextMeshProUGUI = GetComponent<TextMeshProUGUI> ();
        if (myTextMeshProUGUI != null) {            
            return true;
        }

        myTextMeshPro = GetComponent<TextMeshPro> ();
        if (myTextMeshPro != null) {            
            return true;
        }              

        myLocalizeNonRomanicSelector = GetComponent<LocalizeNonRomanicSelector> ();
        if (myLocalizeNonRomanicSelector != null) {            
            return true;
        }

        return false;
    }
                                             

    /// <summary>
    /// Translates the key once, or again when forced.
    /// </summary>

    public virtual void Translate (bool forceTranslation = false)
    {
        if (!mTranslated || forceTranslation)
        {
            // The flag is set before the key check, so an empty key still counts as translated.
            mTranslated = true;            

            // If we still don't have a key, leave the value as blank
            if (!string.IsNullOrEmpty(key)) 
            {  
                if(!GetTextComponent())
                {
                    return;
                }

                if (myText != null) 
                {
                    myText.text = GetTranslation(key);
                } 
                else if (myTextMeshProUGUI != null) 
                {
                    myTextMeshProUGUI.text = GetTranslation(key);
                } 
                else if (myTextMeshPro != null) 
                {
                    myTextMeshPro.text = GetTranslation(key);
                } 
                else if (myTextMesh != null) 
                {
                    myTextMesh.text = GetTranslation(key);
                } 
                else if (myLocalizeNonRomanicSelector != null)
                {
                    myLocalizeNonRomanicSelector.text = GetTranslation(key);
                }
            }        
        }
    }

    /// <summary>
    /// Translates the given key into the text component.
    /// </summary>

    public void TranslateKey(string manualKey)
    {
        if (!string.IsNullOrEmpty (manualKey)) 
        {  
            GetTextComponent();

            if (myText != null) 
            {
                myText.text = GetTranslation (manualKey);
            } 
            else if (myTextMeshProUGUI != null) 
            {
                myTextMeshProUGUI.text = GetTranslation (manualKey);
            } 
            else if (myTextMeshPro != null) 
            {
                myTextMeshPro.text = GetTranslation (manualKey);
            } 
            else if (myTextMesh != null) 
            {
                myTextMesh.text = GetTranslation (manualKey);
            }   
            else if (myLocalizeNonRomanicSelector != null)
            {
                myLocalizeNonRomanicSelector.text = GetTranslation(manualKey);
            }
        }        
    }    

    /// <summary>
    /// Returns the translation of the key, looked up in lower case.
    /// </summary>
    /// <param name="key">Key.</param>
	public virtual string GetTranslation(string key)
	{
		// Keys are lower-cased before lookup, so the sheet keys must be lower case too.
		return DordaTo.Instance.localization.Get (key.ToLowerInvariant());
	}

    #endregion Functions
 }
