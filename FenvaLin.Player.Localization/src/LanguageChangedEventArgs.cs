namespace FenvaLin.Player.Localization;

/// <summary>
/// Payload of <see cref="ILocalizationService.LanguageChanged"/>, raised after the active
/// <see cref="Localization"/> table has been replaced. Carries both the previous and the new
/// language.
/// </summary>
public class LanguageChangedEventArgs : EventArgs
{
    /// <summary>The active language before the change (e.g. <c>"en"</c>).</summary>
    public string OldLanguage { get; }

    /// <summary>The active language after the change (e.g. <c>"tr"</c>).</summary>
    public string NewLanguage { get; }

    /// <summary>Creates the event payload for an active-language change.</summary>
    public LanguageChangedEventArgs(string oldLanguage, string newLanguage)
    {
        // Stored as given. The service raises the event only when the two differ under ordinal
        // comparison, so handlers can rely on them being unequal.
        OldLanguage = oldLanguage;
        NewLanguage = newLanguage;
    }
}
