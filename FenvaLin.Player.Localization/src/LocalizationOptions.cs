namespace FenvaLin.Player.Localization;

/// <summary>
/// Configuration for <see cref="LocalizationService"/>.
/// </summary>
public class LocalizationOptions
{
    /// <summary>
    /// The language the service starts in, before any explicit
    /// <see cref="ILocalizationService.SetLanguage"/> call. Defaults to <c>"en"</c>.
    /// </summary>
    public string DefaultLanguage { get; set; } = "en";

    /// <summary>
    /// The language consulted when a key is missing from the active language's table.
    /// Defaults to <c>"en"</c>.
    /// </summary>
    public string FallbackLanguage { get; set; } = "en";
}
