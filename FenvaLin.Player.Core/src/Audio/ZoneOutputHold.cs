namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Plan-effective output hold for one zone.
/// </summary>
/// <param name="PlaylistId">Playlist this zone's time window calls for - null for an idle hold.</param>
/// <param name="Paused">Whether the zone's effective output is paused at that moment.</param>
/// <param name="Shuffle">null = server default; non-null overrides the playlist's stored shuffle rule for this
/// zone only.</param>
public sealed record ZoneOutputHold(Guid? PlaylistId, bool Paused, ShuffleRule? Shuffle = null);
