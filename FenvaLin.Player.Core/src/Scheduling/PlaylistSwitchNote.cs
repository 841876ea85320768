using static FenvaLin.Player.Localization.PlayerScope;

namespace FenvaLin.Player.Core.Scheduling;

public sealed record PlaylistSwitchNote(string PlaylistName)
{
    /// <summary>
    /// An empty name cannot say more than "Playlist switch" and "When current track finishes" already say.
    /// </summary>
    public (string Title, string Detail) Lines(
        Player_OnSiteControlScope texts) => (
            texts.PlaylistSwitchTitle,
            string.IsNullOrWhiteSpace(PlaylistName)
                ? texts.PlaylistSwitchWhenReady
                : string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    texts.PlaylistSwitchNamedFormat,
                    PlaylistName));

    /// <summary>
    /// With a null name, Lines falls back to the "when ready" detail, so callers need no special
    /// case for it.
    /// </summary>
    public static readonly PlaylistSwitchNote Unknown = new((string?)null);
}
