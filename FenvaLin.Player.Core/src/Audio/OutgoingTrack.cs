namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The outgoing half of an overlapping playlist switch: the track that was playing when a switch landed.
/// Carries its own state because the zone's current-track position belongs to the incoming track.
/// </summary>
public sealed record OutgoingTrack(Guid TrackId, int PositionSeconds);
