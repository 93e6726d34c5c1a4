using UnityEngine;
using System;
using System.Collections.Generic;
using ElmeNex.Core.Utils;
using System.Text;
using ObnoNex.AppManager;
using System.Globalization;

// Localization works off of keys so make sure that when you send
// a key, it's in the localization file. Keep all your keys lower case.

// -------------------------------------------------------------------

/// <summary>
/// Localization class adaptada a nuestro proyecto.
/// </summary>
public class Localization : MonoBehaviour
{


    /// <summary>
    /// Values are cast from DordaTo.Instance.languangesAvailables and their names are compared
    /// against the spreadsheet header, so each name must match a language column exactly.
    /// </summary>
    public enum ForceLanguagesEnum
    {
        English = 0,        
        Spanish = 1,
        French = 2,
        German = 3,
        Portuguese = 4,
        Italian = 5,
        Russian = 6,
        Korean = 7,
        Japanese = 8,
        /// <summary>
        /// With CHINESEtraditional and SpanishCastilian, these names are what GetCurrentLanguage
        /// returns, so renaming one breaks the lookup against the header row.
        /// </summary>
        CHINESEsimple = 9,
        CHINESEtraditional = 10,
        SpanishCastilian = 11

    }

    #region Attributes

    public string[] knownLanguages;
    public bool isDebug=false;
    public static Action<string> OnLanguageSetted;

    #endregion

    #region Properties
    public string systemLanguage = string.Empty;

    #endregion

    #region Private variables


    // Dictionary containing all the localized values
    Dictionary<string, string[]> mDictionary = new Dictionary<string, string[]>();

    /// <summary>
    /// Minus one means no column is selected, and Get then returns the key itself.
    /// </summary>
    int mLanguageIndex = -1;    
    string mLanguage;

    string loadedText = string.Empty;

    private bool isRomanic;
    private bool localizationHasBeenSet = false;

    /// <summary>
    /// True for Latin-script languages; Localize and the selector components read it to pick
    /// between the two text styles.
    /// </summary>
    public bool IsRomanic 
    {
        get 
        {
            // An empty systemLanguage means UpdateLanguage has not run yet, so the flag would
            // still hold its default of false.
            if (string.IsNullOrEmpty(systemLanguage))
            {
                UpdateLanguage();
            }
            return isRomanic;
        }
    }

    private System.Globalization.CultureInfo currentCultureInfo;    
	
	

    #endregion
    #region Functions
    public string LoadedText
    {
        get
        {
            // Only the empty string triggers the load, so text passed through SetLoadedText or
            // InitComponent stops the Resources file from being read.
            if (loadedText == string.Empty)
            {
                var textAsset = Resources.Load("Localization/translations") as TextAsset;
                loadedText = textAsset.text;
            }

            return loadedText;
        }
    }

    

   /// <summary>
   /// Clearing happens only in debug builds, so release builds keep the loaded dictionary across
   /// disable and enable.
   /// </summary>
   void OnDisable()
    {
        if(UnityEngine.Debug.isDebugBuild)
        Reset();
    }

    /// <summary>
    /// Clears the localization data.
    /// </summary>

    public void Reset ()
    {
        localizationHasBeenSet = false;
        mLanguageIndex = -1;
        mDictionary.Clear();

        mLanguage = string.Empty;
    }

    /// <summary>
    /// The active language.
    /// </summary>

    public string language
    {
        get
        {
            return mLanguage;
        }
        set
        {
            // Setting the same name again skips everything, including marking localization as set.
            if (mLanguage != value)
            {
                // If we haven't loaded the localization data yet, do it now
                if (mDictionary.Count == 0)
                {
                    var text = LoadedText;
                    if(text !=  null) LoadCSV(text);
                }

                // Specify the language
                var isLanguageInFile = SelectLanguage(value);
                if (!isLanguageInFile)
                {
                    Debug.LogError("Algo gordo ha fallado en la selección del lenguaje.");
                }

                // This is set even when selection failed, so Get will not retry and keeps
                // returning keys.
                localizationHasBeenSet = true;
            }
        }
    }

    public void InitComponent(bool _isDebug)
    {
        isDebug = _isDebug;        
    }

    public void InitComponent(bool _isDebug, string _loadedText)
    {
        InitComponent(_isDebug);
        loadedText = _loadedText;
    }

    public void SetLoadedText(string _loadedText)
    {
        loadedText = _loadedText;
    }

    /// <summary>
    /// Load the specified localization file.
    /// </summary>
    
    void LoadCSV (string asset)
    {
        // ByteReader works on bytes, so the text is encoded back to UTF-8 first.
        var bytes = System.Text.Encoding.UTF8.GetBytes(asset);
        
        var reader = new ByteReader(bytes);
        var temp = reader.ReadCSV();
        // A valid header needs at least the key and comment columns.
        if (temp.size < 2)
        {
            Debug.LogError("El archivo de traducciones no es válido.");
            return;
        }

        // The first line should contain "KEY", followed by language names
        temp[0] = "KEY";

        // Store the list of available languages
        knownLanguages = new string[temp.size - 2];
        
        for (int i = 2; i < temp.size; ++i)
            knownLanguages[i-2] = temp[i];

        // The header row goes through AddCSV as well, which stores the language names as the "KEY"
        // entry.
        while (temp != null)
        {
            AddCSV(temp);
            temp = reader.ReadCSV();
        }
    }

    /// <summary>
    /// Adds the new data to Dictionary.
    /// </summary>
    void AddCSV (BetterList<string> csvLine)
    {
        // Rows with fewer than three cells carry no translation and are skipped.
        if (csvLine.size < 3)
        {
            return;
        }

        var languages = new string[knownLanguages.Length];

        // Cells past the end of a short row count as missing translations.
        for (int i = 0; i < knownLanguages.Length; i++)
        {
            if (i + 2 < csvLine.size && !string.IsNullOrEmpty(csvLine[i + 2]))
            {
                languages[i] = csvLine[i + 2].Replace("\"\"", "\"");
            }
            else
            {
                // A missing translation shows as "NT: " followed by the comment column, which
                // makes untranslated entries visible.
                languages[i] = string.Format("NT: {0}", csvLine[1].Replace("\"\"", "\""));
            }
        }

        // When a key repeats, the first row wins and later duplicates are dropped.
        if (!mDictionary.ContainsKey(csvLine[0])){
            mDictionary.Add(csvLine[0], languages);
        }
    }

    /// <summary>
    /// Change SelectedLanguage
    /// </summary>    
    bool SelectLanguage (string language)
    {
        // The index is cleared before searching, so a failed search leaves no stale column.
        mLanguageIndex = -1;

        if (mDictionary.Count == 0) 
        {
            return false;
        }

        // Get all the known languages.
        string[] languages;
        if (mDictionary.TryGetValue("KEY",out languages))
        {
            // Loop through all the languages and find the specified one
            for (int i = 0; i < languages.Length; i++)
            {
                if (languages[i] == language)
                {
                    mLanguageIndex = i;
                    mLanguage = language;
                    return true;
                }
            }

            // The language was not found
            // Automatically choose English
            for (int i = 0; i < languages.Length; i++) 
            {
                if (languages[i] == "English") 
                {
                    mLanguageIndex = i;
                    mLanguage = "English";
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Get the value of the specified key for the current language.
    /// If the key is missing, it will return the key itself.
    /// </summary>

    public string Get (string key)
    {
        // Debug mode masks every string so that untranslated text stands out on screen.
        if (isDebug)
        {
            return "####";
        }

        // A forced language chosen at runtime is picked up on the next Get, because it invalidates
        // the current selection.
        if (DordaTo.Instance.forceLanguage 
            && systemLanguage != DordaTo.Instance.languangesAvailables.ToString())
        {
            systemLanguage = DordaTo.Instance.languangesAvailables.ToString();
            localizationHasBeenSet = false;
        }

        if (!localizationHasBeenSet)
        {
            
            UpdateLanguage();
        }

        string[] localizedValue;

        // The length check guards rows shorter than the selected column index.
        if (mLanguageIndex != -1 && mDictionary.TryGetValue(key, out localizedValue) &&
            (mLanguageIndex < localizedValue.Length))
            return localizedValue[mLanguageIndex];

        return key;
    }

    /// <summary>
    /// Force to check current language checking with PreciseLocale
    /// </summary>
    private void UpdateLanguage()
    {
        Debug.Log("Lang: " + PreciseLocale.GetLanguage());

        // The forced choice overrides the device locale completely.
        if (DordaTo.Instance.forceLanguage)
        {            
            systemLanguage = DordaTo.Instance.languangesAvailables.ToString();

            string languageCode = string.Empty;
            switch (DordaTo.Instance.languangesAvailables)
            {
                
                
                case ForceLanguagesEnum.Russian:
                    languageCode = "ru-Ru";
                    isRomanic = false;
                    break;

                case ForceLanguagesEnum.Korean:
                    languageCode = "ko-KR";
                    isRomanic = false;
                    break;
                    
                case ForceLanguagesEnum.Japanese:
                    languageCode = "ja-JP";
                    isRomanic = false;
                    break;
                    
                case ForceLanguagesEnum.CHINESEsimple:
                    languageCode = "zh-CN";
                    isRomanic = false;
                    break;

                case ForceLanguagesEnum.CHINESEtraditional:
                    languageCode = "zh-HK";
                    isRomanic = false;
                    break;

                case ForceLanguagesEnum.English:
                    languageCode = "en-US";
                    isRomanic = true;
                    break;

                case ForceLanguagesEnum.French:
                    languageCode = "fr-FR";
                    isRomanic = true;
                    break;

                case ForceLanguagesEnum.German:
                    languageCode = "de-DE";
                    isRomanic = true;
                    break;
                    
                case ForceLanguagesEnum.Italian:
                    languageCode = "it-IT";
                    isRomanic = true;
                    break;    

                case ForceLanguagesEnum.Portuguese:
                    languageCode = "pt-PT";
                    isRomanic = true;
                    break;

                case ForceLanguagesEnum.Spanish:
                    languageCode = "es-MX";
                    isRomanic = true;
                    break;

                case ForceLanguagesEnum.SpanishCastilian:
                    languageCode = "es-ES";
                    isRomanic = true;
                    break;
            }

            // An enum value outside the listed cases would leave languageCode empty, which gives
            // the invariant culture.
            currentCultureInfo = new CultureInfo (languageCode);
        }
        else
        {
            systemLanguage = GetCurrentLanguage(out isRomanic);
        }

        
        // Unknown or empty names fall back to English.
        var lang = string.IsNullOrEmpty(systemLanguage) || systemLanguage == SystemLanguage.Unknown.ToString()?
                      "English":systemLanguage;

        // This goes through the language setter, which loads the sheet when needed.
        language = lang;
        if (OnLanguageSetted != null) OnLanguageSetted(language);
    }

    private string GetCurrentLanguage(out bool isRomanic)
    {        
        ForceLanguagesEnum languageType = ForceLanguagesEnum.English;                
        string languageCode = PreciseLocale.GetLanguage().ToLower();
        string languageId = PreciseLocale.GetLanguageID().ToLower();
        string languageForCultureInfo = string.Empty;
        switch (languageCode)
        {
            case "en":
                languageType = ForceLanguagesEnum.English;
                isRomanic = true;
                languageForCultureInfo = "en-US";
                break;
                
            case "es":
                // Only es_ES maps to Castilian; every other Spanish locale uses the Mexican
                // variant.
                if (languageId == "es_es")
                {
                    languageType = ForceLanguagesEnum.SpanishCastilian;
                    languageForCultureInfo = "es-ES";
                }
                else
                {
                    languageType = ForceLanguagesEnum.Spanish;
                    languageForCultureInfo = "es-MX";
                }

                isRomanic = true;
                break;

            case "fr":
                languageType = ForceLanguagesEnum.French;
                languageForCultureInfo = "fr-FR";
                isRomanic = true;
                break;
                
            case "de":
                languageType = ForceLanguagesEnum.German;
                languageForCultureInfo = "de-DE";
                isRomanic = true;
                break;

            case "pt":
                languageType = ForceLanguagesEnum.Portuguese;
                languageForCultureInfo = "pt-PT";                
                isRomanic = true;
                break;
                
            case "it":
                languageType = ForceLanguagesEnum.Italian;
                languageForCultureInfo = "it-IT";
                isRomanic = true;
                break;

            case "ru":
                languageType = ForceLanguagesEnum.Russian;
                languageForCultureInfo = "ru-Ru";
                isRomanic = false;
                break;
                
            case "ko":
                languageType = ForceLanguagesEnum.Korean;
                languageForCultureInfo = "ko-KR";
                isRomanic = false;
                break;
                
            case "ja":
                languageType = ForceLanguagesEnum.Japanese;
                languageForCultureInfo = "ja-JP";
                isRomanic = false;
                break;

            case "zh":
                // Taiwan, Hong Kong and any Hant script id select Traditional Chinese; all other
                // Chinese ids get Simplified.
                if (languageId == "zh_tw" || languageId.Contains("zh_hant") || languageId == "zh_hk")
                {
                    languageType = ForceLanguagesEnum.CHINESEtraditional;
                    languageForCultureInfo = "zh-HK";
                }
                else
                {
                    languageType = ForceLanguagesEnum.CHINESEsimple;
                    languageForCultureInfo = "zh-CN";
                }

                isRomanic = false;
                break;

            // Unsupported locales use English text but leave languageForCultureInfo empty, so
            // numbers are formatted with the invariant culture.
            default:
                languageType = ForceLanguagesEnum.English;
                isRomanic = true;
                break;
        }

        currentCultureInfo = new CultureInfo (languageForCultureInfo);
        Debug.Log ("[Localization] Current language. languageCode = " + languageCode + 
                   ". languageId = " + languageId + 
                   ". languageType = " + languageType +
                   ". isRomanic = " + isRomanic);
        return languageType.ToString ();
    }
    
  
    /// <summary>
    /// Get particular translation, used to get formatted messages.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="arg1">Argument 1.</param>
    public string GetFormatted (string key, object arg1)
    {
        var translation = Get(key);

        // Debug mode replaces the translation with a mask that keeps one placeholder per argument,
        // so Format still consumes them all.
        if (isDebug)
        {
            translation = "#### {0}";
        }

        return string.Format (translation, arg1);
    }

    /// <summary>
    /// Uses group separators with no decimals; for example, 1234567 gives "1,234,567" in en-US and
    /// "1.234.567" in de-DE.
    /// </summary>
    public string GetNumberFormatted (int number)
    {
        if (currentCultureInfo == null)
        {
            UpdateLanguage();
        }
            
        return number.ToString ("N0", currentCultureInfo.NumberFormat);
    }

    /// <summary>
    /// Get particular translation, used to get formatted messages.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="arg1">Argument 1.</param>
    /// <param name="arg2">Argument 2.</param>
    public string GetFormatted (string key, object arg1, object arg2)
    {
        var translation = Get(key);

        if (isDebug)
        {
            translation = "#### {0} {1}";
        }

        return string.Format (translation, arg1, arg2);
    }

    /// <summary>
    /// Get particular translation, used to get formatted messages.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="arg1">Argument 1.</param>
    /// <param name="arg2">Argument 2.</param>
    /// <param name="arg3">Argument 3.</param>
    public string GetFormatted (string key, object arg1, object arg2, object arg3)
    {
        var translation = Get(key);

        if (isDebug)
        {
            translation = "#### {0} {1} {2}";
        }

        return string.Format (translation, arg1, arg2, arg3);
    }

    /// <summary>
    /// Get particular translation, used to get formatted messages.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="args">Arguments.</param>
    public string GetFormatted (string key, params object[] args)
    {
        if (isDebug)
        {
            return "####";
        }

        var translation = Get(key);

        return string.Format (translation, args);
    }

    /// <summary>
    /// Get particular translation and it's parameters , used to get formatted messages where the parameters are
    /// also translated.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="arg1">Argument 1.</param>    
    public string GetFormattedWithParamsLocalization (string key, object arg1)
    {
        var translation = Get(key);
        // The argument is translated as a key as it stands, without lower-casing; a key that is
        // missing comes back unchanged.
        var domainName1 = Get(arg1.ToString());

        if (isDebug)
        {
            translation = isDebug? "#### {0}":translation;
        }

        return string.Format (translation, domainName1);
    }

    /// <summary>
    /// Get particular translation and its parameters , used to get formatted messages where the parameters are
    /// also translated.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="arg1">Argument 1.</param>    
    public string GetFormattedWithParamsLocalization (string key, object arg1, object arg2)
    {
        var translation = Get(key);
        var domainName1 = Get(arg1.ToString());
        var domainName2 = Get(arg2.ToString());

        if (isDebug)
        {
            translation = "#### {0} {1}";
        }

        return string.Format (translation, domainName1, domainName2);
    }

    /// <summary>
    /// Get particular translation and its parameters , used to get formatted messages where the parameters are
    /// also translated.
    /// </summary>
    /// <returns>The formatted translation.</returns>
    /// <param name="key">Key.</param>
    /// <param name="arg1">Argument 1.</param>    
    public string GetFormattedWithParamsLocalization (string key, object arg1, object arg2, object arg3)
    {
        var translation = Get(key);
        var domainName1 = Get(arg1.ToString());
        var domainName2 = Get(arg2.ToString());
        var domainName3 = Get(arg3.ToString());

        if (isDebug)
        {
            translation = "#### {0} {1} {2}";
        }

        return string.Format (translation, domainName1, domainName2, domainName3);
    }    
    public bool ExistsKey(string key){

        bool existsKey = false;
        // Reports false until a language has been set, even when the key exists in the sheet.
        if (localizationHasBeenSet)
        {
            existsKey = mDictionary.ContainsKey (key);

        }

        return existsKey;
    }

    #endregion Functions    
}
