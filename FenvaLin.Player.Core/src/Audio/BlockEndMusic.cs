namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Music's share of what happens when a media block ends.
/// </summary>
internal static class BlockEndMusic
{
    /// <summary>
    /// What the music is told when a media block stops presenting: faded or dropped, or held for
    /// the content around it.
    /// </summary>
    public static BlockEndStop Stop(bool sounds, bool musicFades, bool holdsSound)
    {
        // Order matters: a silent block drops the zone even when music fades, and a fade beats
        // holding.
        if (!sounds) return BlockEndStop.DropZone;
        if (musicFades) return BlockEndStop.FadeOut;

        // Holding keeps the mixer only for a sounding block without a fade.
        return holdsSound ? BlockEndStop.KeepMixer : BlockEndStop.DropZone;
    }

    /// <summary>
    /// Whether a faded music must release its deck when its fade is over: only while nothing
    /// else is coming that should play on.
    /// </summary>
    public static bool DropsWhenFaded(bool stillFading, bool hasSchedule, bool hasKeptRequest, bool hasAnnouncement)
        => stillFading && !hasSchedule && !hasKeptRequest && !hasAnnouncement;
}
