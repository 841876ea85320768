namespace FenvaLin.Player.Core.Audio;

//Snapshot of the current playback state of a zone
public record ZonePlaybackInfo(
    Guid ZoneId,
    Guid? TrackId,
    string? TrackTitle,
    string? ArtistName,
    string? Album,
    string? CoverUrl,
    string? Genre,
    int? Bpm,
    Guid? PlaylistId,
    string? PlaylistName,
    int Volume,
    int PositionSeconds,
    int DurationSeconds,
    int TrackIndex,
    int TotalTracks,
    bool IsPaused,
    //The order this zone draws its tracks from; null when none applies
    ZoneTrackOrder? Order = null,
    //Deferred playlist switch; null when none is pending
    PendingPlaylistSwitch? Switch = null,
    //Outgoing track while it is still playing out alongside the current one; null outside an overlap
    OutgoingTrack? Outgoing = null,
    //The zone's upcoming track-id order in play order; null when there is nothing to show
    IReadOnlyList<Guid>? Loop = null)
{
    //True when more than one track is lined up in the loop
    public bool PlaysInTurn => Loop is { Count: > 1 };
}
