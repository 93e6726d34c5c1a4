/// <summary>
/// Upper-case codes of the languages the translations sheet holds (LocalizationSettings.defaultLangCode is one
/// of them): English, Spanish, French, German, Portuguese, Italian, Russian, Korean, Japanese, Chinese.
/// </summary>
public enum LanguageCode
{
    EN = 0,
    ES = 1,
    FR = 2,
    DE = 3,
    PT = 4,
    IT = 5,
    RU = 6,
    KO = 7,
    JA = 8,
    ZH = 9,
}
