using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The two ends of a check-in: the report the device sends, and the answer applied as one unit
/// to the states it feeds (subscription, location quota, unplayable playlists, requested
/// revisions, control policy).
/// </summary>
public sealed class CheckinReconciliation
{
    private readonly SubscriptionStateService _subscription;
    private readonly LocationQuotaStateService _quota;
    private readonly UnplayablePlaylistState _unplayable;
    private readonly DeliveryTracker _delivery;
    private readonly ControlPolicyState _policy;
    private readonly LastSyncState _lastSync;
    private readonly ILogger<CheckinReconciliation> _logger;
    private readonly TimeProvider _clock;

    /// <summary>
    /// Serializes answers, so two check-ins never interleave their parts.
    /// </summary>
    private readonly SemaphoreSlim _applyLock = new(1, 1);

    public CheckinReconciliation(
        SubscriptionStateService subscription,
        LocationQuotaStateService quota,
        UnplayablePlaylistState unplayable,
        DeliveryTracker delivery,
        ControlPolicyState policy,
        LastSyncState lastSync,
        ILogger<CheckinReconciliation> logger)
        : this(subscription, quota, unplayable, delivery, policy, lastSync, logger, TimeProvider.System)
    {
    }

    internal CheckinReconciliation(
        SubscriptionStateService subscription,
        LocationQuotaStateService quota,
        UnplayablePlaylistState unplayable,
        DeliveryTracker delivery,
        ControlPolicyState policy,
        LastSyncState lastSync,
        ILogger<CheckinReconciliation> logger,
        TimeProvider clock)
    {
        _subscription = subscription;
        _quota = quota;
        _unplayable = unplayable;
        _delivery = delivery;
        _policy = policy;
        _lastSync = lastSync;
        _logger = logger;
        _clock = clock;
    }

    /// <summary>
    /// The state the next check-in reports. AppliedPolicyVersion is null while a local policy
    /// write is still pending.
    /// </summary>
    public async Task<CheckinReport> ReportAsync(CancellationToken ct = default)
    {
        var applied = await _delivery.AppliedAsync(ct);
        return new CheckinReport(_clock.GetUtcNow(), _lastSync.LastSuccessAt, _policy.AppliedVersion, applied);
    }

    /// <summary>
    /// Applies a check-in answer. Each part the answer left out keeps its last known state; an
    /// "expired" subscription keeps blocking playback until the server answers otherwise.
    /// </summary>
    public async Task ApplyAsync(CheckinAnswer answer, CancellationToken ct = default)
    {
        await _applyLock.WaitAsync(ct);
        try
        {
            // Only a real answer reaches the subscription state: no status is no answer.
            if (answer.SubscriptionStatus is not null)
                _subscription.Update(answer.SubscriptionStatus);

            _quota.ApplyCheckin(answer.LocationQuotaClosed);
            _unplayable.ApplyCheckin(answer.UnplayablePlaylistIds);

            if (answer.SyncRevisions is not null)
                _delivery.NoteRequested(answer.SyncRevisions);

            if (answer.ControlPolicy is not null && _policy.ApplyServer(answer.ControlPolicy))
                _logger.LogInformation("Control policy from check-in applied (version {Version})",
                    answer.ControlPolicy.Version);
        }
        finally
        {
            _applyLock.Release();
        }
    }
}
