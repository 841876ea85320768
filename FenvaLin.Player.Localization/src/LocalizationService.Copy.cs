/*
 * Tracks the active language and answers text lookups for it, falling back to a configured second
 * language and then to the key itself. SetLanguage swaps the language code and its matching
 * Localization object together under a lock, then raises LanguageChanged with the old and new
 * codes. GetValue and Get read text through LocalizationResources using the current language code,
 * not the Current object.
 */
using FenvaLin.Player.Localization;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Localization;

public class LocalizationService : ILocalizationService
{
    private readonly LocalizationOptions _options;
    /// <summary>
    /// Starts as the configured default, while _current starts as EnLocalization whatever that
    /// default is, until SetLanguage first runs.
    /// </summary>
    private string _currentLanguage;
    private Localization _current;
    private readonly object _lock = new();

    public event EventHandler<LanguageChangedEventArgs>? LanguageChanged;

    public LocalizationService(IOptions<LocalizationOptions> options)
    {
        _options = options.Value;
        _currentLanguage = _options.DefaultLanguage;
        _current = new EnLocalization();
    }

    public string CurrentLanguage => _currentLanguage;

    public string DefaultLanguage => _options.DefaultLanguage;

    public string FallbackLanguage => _options.FallbackLanguage;

    public Localization Current => _current;

    public void SetLanguage(string language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            throw new ArgumentException("Language cannot be null or empty", nameof(language));
        }

        string oldLanguage;

        lock (_lock)
        {
            oldLanguage = _currentLanguage;

            // Plain string equality is case-sensitive, so switching from "en" to "EN" still builds
            // a new EnLocalization and raises the event.
            if (_currentLanguage == language)
            {
                return;
            }

            _currentLanguage = language;

            // Unknown codes such as "fr" get EnLocalization while CurrentLanguage still reports
            // "fr".
            _current = language.ToLowerInvariant() switch
            {
                "el" => new ElLocalization(),
                "en" => new EnLocalization(),
                "tr" => new TrLocalization(),
                _ => new EnLocalization()
            };
        }

        // Raised after the lock is released, so slow handlers do not block other threads calling
        // SetLanguage.
        OnLanguageChanged(oldLanguage, language);
    }

    protected virtual void OnLanguageChanged(string oldLanguage, string newLanguage)
    {
        LanguageChanged?.Invoke(this, new LanguageChangedEventArgs(oldLanguage, newLanguage));
    }

    public string GetValue(string key)
    {
        // Null, empty or whitespace keys come back unchanged without any lookup.
        if (string.IsNullOrWhiteSpace(key))
        {
            return key;
        }

        var value = GetValueForLanguage(key, _currentLanguage);
        if (value != null)
        {
            return value;
        }

        // Try fallback language
        if (_currentLanguage != _options.FallbackLanguage)
        {
            value = GetValueForLanguage(key, _options.FallbackLanguage);
            if (value != null)
            {
                return value;
            }
        }

        // Return key if translation not found
        return key;
    }

    public string Get(string key, params object[] args)
    {
        var value = GetValue(key);
        // Without arguments the text is returned unformatted, so literal braces in it are not
        // parsed as format items.
        if (args.Length == 0)
        {
            return value;
        }

        return string.Format(value, args);
    }

    public bool IsLanguageAvailable(string language)
    {
        if (string.IsNullOrWhiteSpace(language))
        {
            return false;
        }

        return LocalizationResources.AvailableLanguages.Contains(language);
    }

    private string? GetValueForLanguage(string key, string language)
    {
        // Any lookup exception becomes null, so GetValue treats it like a missing key and moves on
        // to the fallback or the key.
        try
        {
            return LocalizationResources.GetValue(key, language);
        }
        catch
        {
            return null;
        }
    }
}
