/*
 * Declares the contract for a localization service: language properties, switching and
 * availability checks, key lookups, the current Localization object and a language-change event.
 */
using System;

namespace FenvaLin.Player.Localization;

/// <summary>
/// Localization service with language switching and text lookup
/// </summary>
public interface ILocalizationService
{
    string CurrentLanguage { get; }
    string DefaultLanguage { get; }
    string FallbackLanguage { get; }
    void SetLanguage(string language);
    string GetValue(string key);
    /// <summary>
    /// Callers may pass any number of extra arguments after the key, or none, because of params.
    /// </summary>
    string Get(string key, params object[] args);
    bool IsLanguageAvailable(string language);
    Localization Current { get; }
    event EventHandler<LanguageChangedEventArgs> LanguageChanged;
}
