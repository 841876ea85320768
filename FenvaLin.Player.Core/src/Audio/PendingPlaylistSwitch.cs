namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// A switch pressed while its new list has no playable track: the zone keeps the list it
/// stands on until a file on <see cref="ToPlaylistId"/> lands, or the list is replaced or the
/// zone stopped otherwise.
///
/// <see cref="Since"/> runs from the FIRST press: consecutive presses for the same target keep
/// the first one's time.
/// </summary>
public sealed record PendingPlaylistSwitch(
    Guid ZoneId,
    Guid FromPlaylistId,
    Guid ToPlaylistId,
    ShuffleRule Shuffle,
    DateTimeOffset Since);
