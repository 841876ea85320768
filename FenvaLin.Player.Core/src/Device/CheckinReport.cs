using FenvaLin.Player.Core.Delivery;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// What the device reports with a check-in: its clock, its last successful sync, the control
/// policy version it settled on and the revisions it has applied.
/// </summary>
public sealed record CheckinReport(
    DateTimeOffset DeviceTime,
    DateTimeOffset? LastSyncAt,
    string? AppliedPolicyVersion,
    IReadOnlyList<SyncRevisionEntry> AppliedRevisions);
