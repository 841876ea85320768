using FenvaLin.Player.Core.Services;

namespace FenvaLin.Player.Core.Activity;

/// What one 60 s tick says about the device — the single limit the tray state and the
/// console box are decided from, so they cannot disagree.
public sealed record DeviceHealth(
    HealthLevel Level,
    ConnectionHealth Connection,
    DateTimeOffset? DisconnectedSince,
    IReadOnlyList<ZoneAudioHealth> Zones,
    DownloadHealth Downloads,
    DateTimeOffset? LastSyncAt,
    bool LastSyncReachedServer,
    PlaybackBlockReason Block,
    /// False after a cold start until a sweep has answered either stop question.
    bool BlockKnown,
    /// The zone's own hours say the station is closed — not a problem, so Level says
    /// Healthy, but the screen says so.
    bool OutsideHours = false,
    /// A connection has been up at least once this run. Cold start, no disconnect,
    /// nothing reachable yet → there is no outage to report.
    bool ConnectedBefore = true)
{
    /// Lost and back within the minute — still the same outage the manager sees, so the
    /// console word, the desk entry and the rising-edge alert key off this, not off
    /// Connection. The tray glyph is the one deliberate exception: it names the local
    /// state rather than leaning on the server's grace window.
    public bool IsReconnecting => Connection == ConnectionHealth.Reconnecting && ConnectedBefore;
}
