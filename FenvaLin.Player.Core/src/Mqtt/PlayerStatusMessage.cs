using System;

namespace FenvaLin.Player.Core.Mqtt
{
    /// <summary>
    /// Status message published by player-desktop.
    /// Tracks both zone and play-list context.
    /// </summary>
    public record PlayerStatusMessage(
        Guid PlayerId,
        Guid? ZoneId,
        Guid? TrackId,
        Guid? PlaylistId,
        double Position,
        int Volume,
        string State,
        string? TrackTitle = null,
        string? TrackArtist = null
    );
}
