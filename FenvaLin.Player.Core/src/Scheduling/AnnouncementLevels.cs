using FenvaLin.Player.Core.Control;
using FenvaLin.SharedKernel.Announcements;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// An announcement's level relations. The announce percent is the share of the
/// zone's own volume (0-100) that the announcement is played at. The music
/// percent is the share of the music's volume song playback applies while
/// announcing, capped at 50.
/// </summary>
public static class AnnouncementLevels
{
    /// <summary>The zone's own volume and music volume the relation applies to.</summary>
    public static (int Volume, int MusicVolume) Of(ZoneControlState state, int cachedVolume) => (
        Math.Clamp(state.Volume ?? cachedVolume, 0, 100),
        Math.Clamp(state.MusicVolume(cachedVolume), 0, 100));

    /// <summary>The media volume the announcement starts at.</summary>
    public static int Announcement(int zoneVolume, int announcePercent) =>
        Share(zoneVolume, Math.Clamp(announcePercent, AnnouncementVolumeRule.AnnounceMin, AnnouncementVolumeRule.AnnounceMax));

    /// <summary>The music volume song playback ducks down to.</summary>
    public static int Music(int musicVolume, int musicPercent) =>
        Share(musicVolume, Math.Clamp(musicPercent, AnnouncementVolumeRule.MusicMin, AnnouncementVolumeRule.MusicMax));

    /// <summary>
    /// The volume is clamped again and halves round away from zero. Example: volume 70 at 25% gives
    /// 17.5, which becomes 18; music 80 asking for 90% is capped at 50% and gives 40.
    /// </summary>
    private static int Share(int volume, int percent) =>
        (int)Math.Round(Math.Clamp(volume, 0, 100) * percent / 100d, MidpointRounding.AwayFromZero);
}
