/*
 * Holds one shared Localization, initially EnLocalization, read through Current and replaced by
 * SetLanguage.
 */
namespace FenvaLin.Player.Localization;

public static class LocalizationManager
{
    private static Localization _current = new EnLocalization();
    
    public static void SetLanguage(string lang)
    {
        // Matching is case-insensitive, so "TR" builds a new TrLocalization; unrecognised codes
        // leave the current instance unchanged.
        _current = lang.ToLowerInvariant() switch
        {
            "tr" => new TrLocalization(),
            "en" => new EnLocalization(),
            "el" => new ElLocalization(),
            _ => _current
        };
    }
    
    // TÜM sınıflardan erişim için:
    public static Localization Current => _current;
}
