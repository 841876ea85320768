using FenvaLin.Player.Core.Data.Entities;
namespace FenvaLin.Player.Core.Scheduling;
/// <summary>
/// The program bundle as of one read: every schedule block, announcement, the working hours
/// and each scheduled playlist's programmed content.
/// </summary>
/// <param name="Blocks">The cached schedule blocks.</param>
/// <param name="Announcements">The cached announcements.</param>
/// <param name="WorkingHoursJson">The cached working hours, if a device config exists.</param>
/// <param name="Playlists">
/// Programmed content per scheduled playlist, keyed by playlist id: track count, summed
/// duration and the local, pending and failed download counts.
/// </param>
public sealed record ScheduleProgramData(
    IReadOnlyList<CachedScheduleBlock> Blocks,
    IReadOnlyList<CachedAnnouncement> Announcements,
    string? WorkingHoursJson,
    IReadOnlyDictionary<Guid, PlaylistContent> Playlists);
