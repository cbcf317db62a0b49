using Garsatra.Language;

namespace Garsatra.AppSettings
{
    /// <summary>
    /// The values of SettingsManager.Language, taken from the interface languages.
    /// </summary>
    public static class Language
    {
        public const int EN = (int)Dictionaries.English;
        public const int RU = (int)Dictionaries.Russian;
    }
}
