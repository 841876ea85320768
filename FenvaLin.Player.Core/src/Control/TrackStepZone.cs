using FenvaLin.Player.Core.Audio;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// The read-side facts for one zone that step a track - one struct so both the
/// skip path and the previous-zone listing ask the engine the same five
/// questions, never two hand-built copies that could drift.
/// </summary>
public readonly record struct TrackStepZone(
    bool PlayDue,
    bool HasMusic,
    bool AnnouncementPlaying,
    bool Paused,
    ZoneTrackOrder Order);
