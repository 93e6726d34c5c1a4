// Stand-in for the PreciseLocale plugin: the device's language ("en") and locale id ("en_US"). The device
// language is Application.systemLanguage; its region comes from the current culture when that culture speaks
// the same language, otherwise from the language's default culture.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class PreciseLocale
{
    /// <summary>Two-letter ISO 639-1 code of the device language, e.g. "es".</summary>
    public static string GetLanguage()
    {
        return Culture().TwoLetterISOLanguageName;
    }

    /// <summary>Language and region joined by an underscore, e.g. "es_ES".</summary>
    public static string GetLanguageID()
    {
        CultureInfo culture = Culture();
        if (culture.IsNeutralCulture)
        {
            try
            {
                culture = CultureInfo.CreateSpecificCulture(culture.Name);
            }
            catch (CultureNotFoundException)
            {
            }
        }
        string region = culture.IsNeutralCulture || culture.Equals(CultureInfo.InvariantCulture) ? "" : new RegionInfo(culture.Name).TwoLetterISORegionName;
        return culture.TwoLetterISOLanguageName + (region.Length > 0 ? "_" + region : "");
    }

    /// <summary>The culture of Application.systemLanguage: the current culture if it is that language, else the language's own.</summary>
    static CultureInfo Culture()
    {
        string language = LanguageName(Application.systemLanguage);
        CultureInfo current = CultureInfo.CurrentCulture;
        if (!current.Equals(CultureInfo.InvariantCulture) && Matches(current, language)) return current;
        CultureInfo neutral = CultureInfo.GetCultures(CultureTypes.NeutralCultures).FirstOrDefault(c => !c.Equals(CultureInfo.InvariantCulture) && Matches(c, language));
        return neutral ?? CultureInfo.GetCultureInfo("en");
    }

    static bool Matches(CultureInfo culture, string language)
    {
        CultureInfo neutral = culture.IsNeutralCulture ? culture : culture.Parent;
        return string.Equals(neutral.EnglishName, language, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>The English name of a Unity system language as cultures name it.</summary>
    static string LanguageName(SystemLanguage language)
    {
        switch (language)
        {
            case SystemLanguage.ChineseSimplified:
            case SystemLanguage.ChineseTraditional:
                return "Chinese";
            case SystemLanguage.Norwegian:
                return "Norwegian";
            case SystemLanguage.SerboCroatian:
                return "Serbian";
            case SystemLanguage.Unknown:
                return "English";
        }
        return language.ToString();
    }
}
