/*
 * Percent bounds and defaults for announcement and music volume, validated by inclusive range
 * tests.
 */
namespace FenvaLin.SharedKernel.Announcements;

public static class AnnouncementVolumeRule
{
    public const int AnnounceMin = 0;
    public const int AnnounceMax = 100;
    public const int MusicMin = 0;
    public const int MusicMax = 50;
    public const int AnnounceDefault = 100;
    public const int MusicDefault = 30;

    public static bool IsValidAnnounce(int percent) => percent is >= AnnounceMin and <= AnnounceMax;
    /// <summary>
    /// Music tops out at 50, so 50 passes and 51 fails.
    /// </summary>
    public static bool IsValidMusic(int percent) => percent is >= MusicMin and <= MusicMax;
}
