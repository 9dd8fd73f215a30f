// Stand-in for the I2 Localization package: only the current language, which starts in English.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguage = "English";
    }
}
