namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// One zone's track order as the zone window sees it: this track, with the next
/// and the previous track on either side.
/// `Previous` is null when there is nothing behind.
/// `AroundOrEmpty` is the window around the track, empty when none was given.
/// </summary>
public sealed record ZoneTrackOrder(
    ShuffleRule Rule,
    QueuedTrack? Previous,
    QueuedTrack? Next,
    bool NextWraps,
    int PreviousBack = 1,
    IReadOnlyList<ListedTrack>? Around = null,
    LoopNext? NextList = null)
{
    /// <summary>
    /// The window is five tracks at most.
    /// </summary>
    public const int WindowSize = 5;

    /// <summary>True when there is no track behind this one.</summary>
    public bool AtStart => Previous is null;

    /// <summary>
    /// The window around the track, or an empty list when there is none.
    /// </summary>
    public IReadOnlyList<ListedTrack> AroundOrEmpty => Around ?? [];
}

/// <summary>
/// One row of the window: a position around the track, and the track in it.
/// </summary>
public sealed record ListedTrack(int Position, QueuedTrack Track);

/// <summary>
/// What follows this track: the playlist it belongs to and the track to play
/// and to show on the Next glyph.
/// </summary>
public sealed record LoopNext(Guid? PlaylistId, QueuedTrack? Track)
{
    /// <summary>The merge the session reader takes: no playlist of its own follows.</summary>
    public static readonly LoopNext Reading = new(null, null);

    /// <summary>True in the reader's merge: no playlist id is set.</summary>
    public bool IsReading => PlaylistId is null;
}
