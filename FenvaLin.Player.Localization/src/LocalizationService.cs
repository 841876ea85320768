using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Localization;

/// <summary>
/// Implementation of the <see cref="ILocalizationService"/> interface.
/// Manages language switching and provides access to localization resources.
/// </summary>
public class LocalizationService : ILocalizationService
{
    private readonly LocalizationOptions _options;
    private string _currentLanguage;
    private Localization _current;

    /// <summary>
    /// Occurs when the application language changes.
    /// </summary>
    public event EventHandler<LanguageChangedEventArgs>? LanguageChanged;

    /// <summary>
    /// Creates a localization service initialized with the specified options.
    /// </summary>
    /// <param name="options">The localization options containing configuration settings.</param>
    public LocalizationService(IOptions<LocalizationOptions> options)
    {
        // Options are read once here, so DefaultLanguage and FallbackLanguage stay fixed for this
        // instance's lifetime.
        _options = options.Value;

        // Initialize with default language
        _currentLanguage = _options.DefaultLanguage;
        _current = new EnLocalization();
    }

    /// <inheritdoc />
    public string CurrentLanguage => _currentLanguage;

    /// <inheritdoc />
    public string DefaultLanguage => _options.DefaultLanguage;

    /// <inheritdoc />
    public string FallbackLanguage => _options.FallbackLanguage;

    /// <inheritdoc />
    public Localization Current => _current;

    /// <summary>
    /// Serialises SetLanguage so the language code and its table are always replaced together.
    /// </summary>
    private readonly object _lock = new();

    /// <inheritdoc />
    public void SetLanguage(string language)
    {
        if (string.IsNullOrWhiteSpace(language))
            throw new ArgumentException("Language cannot be null or empty", nameof(language));

        string? oldLanguage;
        lock (_lock)
        {
            oldLanguage = _currentLanguage;
            // Ordinal, case-sensitive comparison: "en" to "EN" counts as a change and raises the
            // event.
            if (oldLanguage == language) return;

            _currentLanguage = language;

            // Load localization based on language
            switch (language.ToLowerInvariant())
            {
                case "el":
                    _current = new ElLocalization();
                    break;
                case "en":
                    _current = new EnLocalization();
                    break;
                case "tr":
                    _current = new TrLocalization();
                    break;
                default:
                    _current = new EnLocalization(); // fallback
                    break;
            }
        }

        // Raised after the lock is released, so slow handlers don't block other threads'
        // SetLanguage calls.
        OnLanguageChanged(oldLanguage, language);
    }

    /// <summary>
    /// Called when the application language changes.
    /// </summary>
    /// <param name="oldLanguage">The previous language.</param>
    /// <param name="newLanguage">The new language.</param>
    protected virtual void OnLanguageChanged(string? oldLanguage, string newLanguage)
    {
        LanguageChanged?.Invoke(this, new LanguageChangedEventArgs(oldLanguage!, newLanguage));
    }

    /// <inheritdoc />
    public string GetValue(string key)
    {
        // A null or blank key is returned as is, without any lookup.
        if (string.IsNullOrWhiteSpace(key)) return key;

        // Try to get the value in the current language
        var result = GetValueForLanguage(key, _currentLanguage);
        if (result != null) return result;

        // Try to get the value in the fallback language
        if (_currentLanguage != _options.FallbackLanguage)
        {
            result = GetValueForLanguage(key, _options.FallbackLanguage);
            if (result != null) return result;
        }

        // Return the key if no value is found
        return key;
    }

    /// <inheritdoc />
    public string Get(string key, params object[] args)
    {
        var raw = GetValue(key);
        // Without args the text is returned unformatted, so literal braces survive. With args,
        // braces must be written as {{ }}, and a missing key gets formatted itself.
        if (args.Length == 0) return raw;
        return string.Format(raw, args);
    }

    /// <inheritdoc />
    public bool IsLanguageAvailable(string language)
    {
        if (string.IsNullOrWhiteSpace(language)) return false;
        return LocalizationResources.AvailableLanguages.Contains(language);
    }

    /// <summary>
    /// Gets a localization value for a specific language.
    /// </summary>
    /// <param name="key">The resource key.</param>
    /// <param name="language">The language code.</param>
    /// <returns>The localized string, or null if not found.</returns>
    private string? GetValueForLanguage(string key, string language)
    {
        // Any lookup exception counts as "not found", letting GetValue fall through to the
        // fallback language and then to the key.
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
