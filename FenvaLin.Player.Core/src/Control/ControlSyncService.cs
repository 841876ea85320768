using FenvaLin.Player.Core.Audio;

using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// Pushes the device's control policy and per-zone states to the server and
/// keeps the local values in step with the server's answer.
///
/// Pushes whenever the device reports a change, reports the applied policy
/// version, and reconciles the local copy against the server now and then: it
/// flushes whatever a lost answer left unconfirmed and restores the server's
/// zone states.
/// </summary>
public class ControlSyncService
{
    private readonly DeviceControlApi _api;
    private readonly ControlPolicyState _policy;
    private readonly ZoneStateStore _zones;
    private readonly TrackChangeQueue _trackChanges;
    private readonly ILogger<ControlSyncService> _logger;

    /// <summary>The track-change report size.</summary>
    internal const int TrackChangeBatchSize = 100;

    /// <summary>
    /// The last applied version the server took or refused. Null means nothing has been reported,
    /// so the next flush reports whatever version is applied.
    /// </summary>
    private string? _reportedVersion;
    /// <summary>
    /// One flush at a time. SemaphoreSlim is not reentrant, so calling FlushAsync from inside a
    /// flush would wait forever.
    /// </summary>
    private readonly SemaphoreSlim _gate = new(1, 1);

    public ControlSyncService(
        DeviceControlApi api,
        ControlPolicyState policy,
        ZoneStateStore zones,
        ILogger<ControlSyncService> logger,
        TrackChangeQueue? trackChanges = null)
    {
        _api = api;
        _policy = policy;
        _zones = zones;
        _logger = logger;
        // Without a queue from the caller, it uses the system clock and logs nothing.
        _trackChanges = trackChanges
            ?? new(TimeProvider.System, null, Microsoft.Extensions.Logging.Abstractions.NullLogger<TrackChangeQueue>.Instance);
        // A change made on the device goes up at once, not at the next check-in.
        _zones.PendingAdded += RequestFlush;
    }

    /// <summary>
    /// A finished track change handed from the player: queued, and flushed
    /// when the queue asks for it. Nothing here is lost when a flush fails -
    /// the queue holds it and the next flush carries it.
    /// </summary>
    public void ReportTrackChange(Guid zoneId, TrackChangeResult result)
    {
        // When Add returns false the change stays queued for a later flush.
        if (_trackChanges.Add(zoneId, result))
        {
            RequestFlush();
        }
    }

    /// <summary>
    /// Flushes off the calling thread, logging what it raises. For local
    /// changes, which must not wait on the server.
    /// </summary>
    public void RequestFlush()
    {
        // Fire and forget. The catch keeps a failure from going unobserved.
        _ = Task.Run(async () =>
        {
            try
            {
                await FlushAsync();
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Control flush failed - the next round retries");
            }
        });
    }

    /// <summary>True when anything awaits delivery - a zone change, a track change, or a policy change this device made.</summary>
    public bool HasPending => _zones.HasPending || _policy.HasPending || _trackChanges.HasPending;

    /// <summary>
    /// Delivers everything pending, in order: zone states, then the policy
    /// operations, then the applied-version report, then the track changes.
    /// Returns false when a call could not be made - what is left waits for
    /// the next flush. Safe to call off the UI thread and directly after a
    /// local change.
    /// </summary>
    public async Task<bool> FlushAsync(CancellationToken ct = default)
    {
        // The wait sits outside the try. A cancelled wait throws before the gate is taken, so the
        // finally never releases a slot it does not hold.
        await _gate.WaitAsync(ct);
        try
        {
            // Each step stops the flush when it cannot finish. The version is reported after the
            // policy operations, so it names the version those writes produced. The report's
            // outcome never changes the return value.
            if (!await FlushZonesAsync(ct))
                return false;
            if (!await FlushPolicyAsync(ct))
                return false;
            await ReportAppliedVersionAsync(ct);
            return await FlushTrackChangesAsync(ct);
        }
        finally
        {
            _gate.Release();
        }
    }

    /// <summary>
    /// Brings the local copy in step with the server: pending changes go up,
    /// the server's zone states come down. Never throws.
    /// </summary>
    public async Task ReconcileAsync()
    {
        try
        {
            // The flush goes first, so changes it delivers are already in the server's zone
            // states. A flush that returns false still lets the restore run.
            await FlushAsync();
            await RestoreZoneStatesAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Control state reconciliation failed - the next round retries");
        }
    }

    /// <summary>Applies a policy read from the server.</summary>
    public async Task ApplyServerPolicyAsync(ControlPolicy policy, string source, CancellationToken ct = default)
    {
        // Logged only when ApplyServer returns true; the follow-up flush or report runs either
        // way.
        if (_policy.ApplyServer(policy))
        {
            LogApplied(source, policy);
        }
        await AfterServerPolicyAsync(ct);
    }

    private void LogApplied(string source, ControlPolicy policy) =>
        _logger.LogInformation(
            "{Source}: control policy applied - mode {Mode}, announcement mute visible {Visible}, PIN {Pin}, version {Version}",
            source, _policy.Policy.Mode, _policy.Policy.AnnouncementMuteVisible,
            _policy.Policy.HasPin ? "set" : "none", policy.Version);

    /// <summary>
    /// Applies a pushed policy with the time it was published. A push older
    /// than the last one applied is dropped - pushes and the sync thread do
    /// not share an order. One published without a time is applied as a plain
    /// server policy.
    /// </summary>
    public async Task ApplyPushedPolicyAsync(
        ControlPolicy policy, DateTimeOffset? publishedAt, string source, CancellationToken ct = default)
    {
        if (publishedAt is not { } time)
        {
            await ApplyServerPolicyAsync(policy, source, ct);
            return;
        }

        // False means an older push, which is ignored. True with applied false still runs the
        // follow-up.
        if (!_policy.TryApplyPushed(policy, time, out var applied))
        {
            _logger.LogInformation(
                "{Source}: control policy version {Version} published {PublishedAt} is older than the last push applied - ignored",
                source, policy.Version, time);
            return;
        }

        if (applied)
        {
            LogApplied(source, policy);
        }
        await AfterServerPolicyAsync(ct);
    }

    /// <summary>Flushes what the server's policy left pending, otherwise reports the applied version.</summary>
    private async Task AfterServerPolicyAsync(CancellationToken ct)
    {
        // A full flush already includes the version report, so only one of the two runs.
        if (HasPending)
        {
            await FlushAsync(ct);
        }
        else
        {
            await ReportAppliedVersionAsync(ct);
        }
    }

    /// <summary>Reads the policy from the server and applies it. False when the call did not succeed.</summary>
    public async Task<bool> RefreshPolicyAsync(CancellationToken ct = default)
    {
        var result = await _api.GetPolicyAsync(ct);
        // Ok with no policy counts as a failed call.
        if (!result.IsOk || result.Data is null)
            return false;
        await ApplyServerPolicyAsync(result.Data, "policy read", ct);
        return true;
    }

    /// <summary>
    /// Restores the zone states the server holds. False when the call did not
    /// succeed.
    /// </summary>
    public async Task<bool> RestoreZoneStatesAsync(CancellationToken ct = default)
    {
        var result = await _api.GetZoneStatesAsync(ct);
        if (!result.IsOk || result.Data is null)
            return false;
        ApplyServerZoneStates(result.Data);
        return true;
    }

    /// <summary>
    /// Applies zone states the server holds. Zones the server states nothing
    /// for keep their local state.
    /// </summary>
    public void ApplyServerZoneStates(IReadOnlyDictionary<Guid, ServerZoneState> states)
    {
        // An empty dictionary changes nothing.
        foreach (var (zoneId, state) in states)
        {
            _zones.ApplyServer(zoneId, state);
        }
    }

    /// <summary>Forgets the local copy and pending changes.</summary>
    public void Clear()
    {
        _zones.Clear();
        _policy.Clear();
        _trackChanges.Clear();
        // Cleared so the next applied version is reported again, even one reported before.
        _reportedVersion = null;
    }

    private async Task<bool> FlushTrackChangesAsync(CancellationToken ct)
    {
        for (; ;)
        {
            var batch = _trackChanges.Pending();
            if (batch is not { Count: > 0 })
                return true;

            // At most 100 per call. For example, 250 pending go out as 100, 100, then 50, each
            // after the previous answer shrank the queue.
            var sent = batch.Take(TrackChangeBatchSize).ToList();
            var result = await _api.ReportTrackChangesAsync(sent, ct);
            switch (result.Outcome)
            {
                case ControlCallOutcome.Ok when result.Data is { } answer:
                    // Rejected ids leave the queue along with accepted ones; a rejected change is
                    // never sent again.
                    var answered = answer.Accepted.Concat(answer.Rejected).ToHashSet();
                    if (answer.Rejected.Count > 0)
                    {
                        _logger.LogWarning(
                            "{Count} track change(s) refused by the server - dropped",
                            answer.Rejected.Count);
                    }
                    // An answer naming none of what was sent cannot shrink the
                    // queue - stop rather than ask again in a loop.
                    if (!sent.Any(c => answered.Contains(c.Id)))
                        return true;
                    _trackChanges.Remove(answered);
                    break;
                // An Ok without an answer is a failure, and the queue keeps the whole batch.
                case ControlCallOutcome.Ok:
                    return false;
                // Dropped, not waited for: a batch the server will never accept
                // would otherwise keep the whole queue from ever flushing.
                case ControlCallOutcome.Refused or ControlCallOutcome.Forbidden:
                    _logger.LogWarning(
                        "Track change report refused ({Code}) - {Count} change(s) dropped",
                        result.ErrorCode ?? "no code", sent.Count);
                    // Only the ids sent are removed; changes queued during the call stay.
                    _trackChanges.Remove(sent.ConvertAll(c => c.Id));
                    break;
                default:
                    return false;
            }
        }
    }

    private async Task<bool> FlushZonesAsync(CancellationToken ct)
    {
        // Writes go in order, and the first failed call stops the rest until the next flush.
        foreach (var write in _zones.PendingZoneWrites())
        {
            var result = await _api.WriteZoneStateAsync(write, ct);
            switch (result.Outcome)
            {
                case ControlCallOutcome.Ok when result.Data is not null:
                    _zones.Acknowledge(write, result.Data);
                    break;
                // A refusal is the server's stated answer: the local state was
                // changed back rather than left to disagree forever.
                case ControlCallOutcome.Refused or ControlCallOutcome.Forbidden:
                    _logger.LogWarning(
                        "Zone {ZoneId}: device state write refused ({Code}) - dropped",
                        write.ZoneId, result.ErrorCode ?? "no code");
                    _zones.Discard(write);
                    break;
                default:
                    return false;
            }
        }
        return true;
    }

    private async Task<bool> FlushPolicyAsync(CancellationToken ct)
    {
        // Set by any refusal in this round. The policy is read back once, after the queue is
        // empty, not after every refusal.
        var reread = false;
        for (; ;)
        {
            // The loop relies on Complete and Drop taking the operation off NextPending; otherwise
            // it would never end.
            var op = _policy.NextPending;
            if (op is null)
            {
                // A refused write leaves the local copy unsure of the server's
                // policy - read it once more.
                if (reread)
                {
                    var fresh = await _api.GetPolicyAsync(ct);
                    // A failed re-read is not an error here. The flush still returns true and the
                    // next round can read the policy again.
                    if (fresh.IsOk && fresh.Data is not null)
                    {
                        _policy.ApplyServer(fresh.Data);
                    }
                }
                return true;
            }

            var result = op switch
            {
                LowerModeOp lower => await _api.LowerModeAsync(lower.PolicyVersion, ct),
                SetPinOp set => await _api.SetPinAsync(set.CurrentPin, set.NewPin, ct),
                RemovePinOp remove => await _api.RemovePinAsync(remove.CurrentPin, ct),
                _ => new ControlCallResult<ControlPolicy>(ControlCallOutcome.Refused)
            };

            switch (result.Outcome)
            {
                case ControlCallOutcome.Ok when result.Data is not null:
                    _policy.Complete(op, result.Data);
                    _logger.LogInformation(
                        "Control policy write {Op} accepted - version {Version}", op.GetType().Name, result.Data.Version);
                    break;
                // The server refused the change. Dropping it - and re-reading
                // the policy below - is what keeps the local state in step.
                case ControlCallOutcome.Refused or ControlCallOutcome.Forbidden:
                    _logger.LogWarning(
                        "Control policy write {Op} refused ({Outcome} {Code}) - dropped, the server's policy stands",
                        op.GetType().Name, result.Outcome, result.ErrorCode ?? "no code");
                    _policy.Drop(op);
                    reread = true;
                    break;
                default:
                    // The operation stays pending, and later ones wait behind it to keep their
                    // order.
                    return false;
            }
        }
    }

    private async Task ReportAppliedVersionAsync(CancellationToken ct)
    {
        var version = _policy.AppliedVersion;
        // Null means no version is applied yet. A version already reported, or already refused,
        // skips the call.
        if (version is null || version == _reportedVersion)
            return;

        var result = await _api.ReportAppliedVersionAsync(version, ct);
        // Only Refused is recorded. Forbidden and failed calls leave the version unreported, so
        // the next flush tries again.
        if (result.IsOk)
        {
            _reportedVersion = version;
            _logger.LogInformation("Applied control policy version {Version} reported", version);
        }
        else if (result.Outcome == ControlCallOutcome.Refused)
        {
            // A refused version is not reported again.
            _reportedVersion = version;
            _logger.LogWarning(
                "Applied control policy version {Version} refused ({Code}) - not reported again",
                version, result.ErrorCode ?? "no code");
        }
    }

}
