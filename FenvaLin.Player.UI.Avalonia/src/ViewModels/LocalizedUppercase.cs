/*
 * Extension that uppercases a label with the culture LanguageCulture picks for the service; null
 * or empty text gives an empty string.
 */
using FenvaLin.Player.Localization;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>Culture-aware uppercasing for UI labels.</summary>
internal static class LocalizedUppercase
{
    public static string ToUpperLocalized(this ILocalizationService loc, string text)
        => string.IsNullOrEmpty(text) ? "" : LanguageCulture.ToUpper(text, LanguageCulture.For(loc));
}
