using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Delivery;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The parts of a check-in answer that change device state. A null part is not an answer and
/// leaves its state as it is.
/// </summary>
public sealed record CheckinAnswer(
    string? SubscriptionStatus,
    bool? LocationQuotaClosed,
    Guid[]? UnplayablePlaylistIds,
    List<SyncRevisionEntry>? SyncRevisions,
    ControlPolicy? ControlPolicy);
