/*
 * Contract for a localization provider: current, default and fallback language codes, switching
 * language, key lookup with or without arguments, availability checks, and a change event.
 */
using System;

namespace FenvaLin.Player.Localization
{
    public interface ILocalizationService
    {
        string CurrentLanguage { get; }
        string DefaultLanguage { get; }
        string FallbackLanguage { get; }
        
        void SetLanguage(string language);
        string GetValue(string key);
        string Get(string key, params object[] args);
        bool IsLanguageAvailable(string language);
        Localization Current { get; }
        event EventHandler<LanguageChangedEventArgs> LanguageChanged;
    }
}
