using UnityEngine;
using System;
[Serializable]
public class LocalizationSettings : ScriptableObject
{
	/// <summary>
	/// Titles of the sheets to import from the Global Sheet.
	/// </summary>
	public string[] sheetTitles;
	/// <summary>
	/// If true use the system language if it exists in your available languages. If not use the default language.
	/// </summary>
	public bool useSystemLanguagePerDefault = true;
	/// <summary>
	/// Default language code to be used if you decide not to use the system language or it's not available.
	/// </summary>
	public string defaultLangCode = "EN";

	/// <summary>
	/// Gets the LanguageCode enum form language code string.
	/// </summary>
	/// <returns>The language enum.</returns>
	/// <param name="langCode">Lang code.</param>
	public static LanguageCode GetLanguageEnum(string langCode)
	{
		// The code is upper-cased before comparing, so "en" matches EN. A null code throws here.
		langCode = langCode.ToUpper();
        foreach (LanguageCode item in Enum.GetValues(typeof(LanguageCode)))
        {
			// Compares against each enum member's name.
			if (item + "" == langCode){
				return item;
			}

		}

		Debug.LogError("ERORR: There is no language: [" + langCode +"]");
		// Unknown codes log an error and fall back to EN.
		return LanguageCode.EN;
	}
}
