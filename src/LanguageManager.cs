/*
 * Forces en-US number formatting on the current thread at startup and offers two handlers that
 * switch I2 Localization's active language.
 */
using System.Globalization;
using System.Threading;
using UnityEngine;

public class LanguageManager : MonoBehaviour
{
    void Awake()
    {
        Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
    }
    public void SetLanguageEnglish()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
    }
    public void SetLanguageFrench()
    {
        I2.Loc.LocalizationManager.CurrentLanguage = "French";
    }
}
