using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Mqtt;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// The device's side of management's delivery view. Stamps command receipt and settles every accepted
/// command to a terminal outcome as its handler finishes. Uploads buffered reports and recovers inbox rows
/// lost to a restart. Records what the device applies against what the cloud said exists, for each kind
/// and zone.
/// </summary>
public sealed class DeliveryTracker
{
    /// <summary>How long a command may sit unanswered before the delivery view flags it as slow.</summary>
    public static readonly TimeSpan CommandStaleAfter = TimeSpan.FromSeconds(30);

    /// <summary>How long a heartbeat waits for a connected upload before letting go. A report stays
    /// buffered on the device until it goes out.</summary>
    internal static readonly TimeSpan FlushBudget = TimeSpan.FromSeconds(3);

    private readonly DeliveryStore _store;
    private readonly TimeProvider _clock;
    private readonly ILogger<DeliveryTracker> _logger;

    private readonly object _lock = new();
    private Dictionary<(string Kind, Guid ScopeId), long> _requested = [];
    private DateTime _requestedAt;
    private TimeSpan? _serverOffset;
    private Func<CancellationToken, Task>? _flush;

    public DeliveryTracker(DeliveryStore store, ILogger<DeliveryTracker> logger, TimeProvider? clock = null)
    {
        _store = store;
        _logger = logger;
        _clock = clock ?? TimeProvider.System;
        StartedAt = _clock.GetUtcNow().UtcDateTime;
    }

    public DateTime StartedAt { get; }

    /// <summary>
    /// Fired when delivery reports were queued. The host asks for a prompt heartbeat instead of leaving
    /// them to the next interval.
    /// </summary>
    public event Action? ReportsQueued;

    internal void AttachUploader(Func<CancellationToken, Task> flush)
    {
        _flush = flush;
    }

    private void Queued()
    {
        ReportsQueued?.Invoke();
    }

    /// <summary>Device clock in UTC. The tracker's standard for when something happened here.</summary>
    public DateTime UtcNow => _clock.GetUtcNow().UtcDateTime;

    /// <summary>
    /// Persists an incoming command before it is applied, and reports it received.
    /// </summary>
    /// <param name="playerId">The device</param>
    /// <param name="topic">The topic it arrived on</param>
    /// <param name="payload">The command JSON</param>
    /// <param name="retained">Whether it arrived retained</param>
    /// <param name="commandId">The cloud's id for it. Empty when the sender did not include one.</param>
    /// <param name="ct">Cancellation</param>
    /// <returns>what to do with the command</returns>
    public async Task<InboxAdmission> AdmitCommandAsync(Guid playerId, string topic, string payload,
        bool retained, Guid commandId, CancellationToken ct = default)
    {
        var message = new InboxMessage
        {
            PlayerId = playerId, Topic = topic, Payload = payload, Retained = retained,
            CommandId = commandId == Guid.Empty ? null : commandId, ReceivedAt = UtcNow
        };
        IReadOnlyList<DeliveryReport> reports = commandId != Guid.Empty
            ? [CommandReport(playerId, commandId, "received", null)]
            : [];

        try
        {
            var id = await _store.AdmitAsync(message, reports, ct);
            if (id == null)
            {
                return InboxAdmission.Duplicate;
            }

            if (reports.Count > 0)
            {
                Queued();
            }

            return new InboxAdmission(id);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogError(ex,
                "Command {CommandId} could not be stored in the inbox - running it untracked", commandId);
            return InboxAdmission.Untracked;
        }
    }

    /// <summary>
    /// Persists an incoming signal. One without a kind has no outcome to wait for, so it lands already
    /// processed; a kind's signals are marked read once its sync outcome is recorded.
    /// </summary>
    public async Task<InboxAdmission> AdmitSignalAsync(Guid playerId, string topic, string payload,
        bool retained, string? kind, Guid? scopeId, CancellationToken ct = default)
    {
        var receivedAt = UtcNow;
        var message = new InboxMessage
        {
            PlayerId = playerId, Topic = topic, Payload = payload, Retained = retained,
            Kind = kind, ScopeId = scopeId, ReceivedAt = receivedAt,
            ProcessedAt = kind == null ? receivedAt : null
        };

        try
        {
            var id = await _store.AdmitAsync(message, [], ct);
            return new InboxAdmission(id);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogError(ex, "Signal on {Topic} could not be stored in the inbox - acting on it untracked",
                topic);
            return InboxAdmission.Untracked;
        }
    }

    /// <summary>
    /// Pins the relationship between the clock the device tracks time by and the cloud's clock, from a
    /// <c>serverTime</c> the cloud stamped on a message it published <i>now</i>.
    /// </summary>
    /// <param name="serverNow">The cloud's time at publishing</param>
    public void NoteServerTime(DateTimeOffset serverNow)
    {
        lock (_lock)
        {
            _serverOffset = serverNow - _clock.GetUtcNow();
        }
    }

    /// <summary>
    /// Judges whether a command had waited too long by the time it was picked up.
    /// </summary>
    /// <param name="sentAt">when the cloud sent the command, when the message carried one</param>
    /// <param name="age">how long it had waited by the time it was picked up</param>
    /// <returns>whether the command was already <see cref="CommandStaleAfter"/> old when it arrived</returns>
    public bool IsStale(DateTimeOffset? sentAt, out TimeSpan age)
    {
        age = TimeSpan.Zero;
        if (sentAt == null)
        {
            return false;
        }

        TimeSpan offset;
        lock (_lock)
        {
            // No server time noted yet, so no relationship to convert through - no judgement made.
            if (_serverOffset == null)
            {
                return false;
            }

            offset = _serverOffset.Value;
        }

        // In the cloud's own clock, so device drift does not decide which commands look slow.
        age = _clock.GetUtcNow() + offset - sentAt.Value;
        return age > CommandStaleAfter;
    }

    /// <summary>
    /// Records the terminal outcome of a command and marks its inbox row processed.
    /// </summary>
    public async Task CompleteCommandAsync(MqttCommandEventArgs cmd, CommandOutcome outcome,
        CancellationToken ct = default)
    {
        if (cmd.CommandId == Guid.Empty && cmd.InboxId == null)
        {
            return;
        }

        try
        {
            var playerId = cmd.PlayerId != Guid.Empty
                ? cmd.PlayerId
                : await _store.CurrentPlayerAsync(ct);

            IReadOnlyList<DeliveryReport> reports = cmd.CommandId != Guid.Empty && playerId != null
                ? [CommandReport(playerId.Value, cmd.CommandId,
                    outcome.Applied ? "applied" : "failed", outcome.Reason)]
                : [];

            var processed = true;
            if (cmd.InboxId != null)
            {
                processed = await _store.MarkProcessedAsync(cmd.InboxId.Value, reports, ct);
            }
            else
            {
                // No inbox row to mark - record the outcome anyway.
                await _store.EnqueueAsync(reports, ct);
            }

            if (processed && reports.Count > 0)
            {
                Queued();
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogError(ex, "Outcome of command {Action} ({CommandId}) could not be recorded", cmd.Action,
                cmd.CommandId);
        }
    }

    /// <summary>
    /// Pushes buffered delivery reports, so the dispatch status catches up even when no command arrives.
    /// </summary>
    /// <param name="ct">Cancellation</param>
    public async Task FlushAsync(CancellationToken ct = default)
    {
        if (_flush == null)
        {
            return;
        }

        // Capped, so an upload that does not get through cannot hold the heartbeat: what stays buffered
        // goes out on a later flush.
        using var budget = CancellationTokenSource.CreateLinkedTokenSource(ct);
        budget.CancelAfter(FlushBudget);
        try
        {
            await _flush(budget.Token);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogWarning("Delivery reports not flushed: {Message}", ex.Message);
        }
    }

    /// <summary>
    /// Settles inbox rows that were still pending when the previous start died. A command that had not
    /// finished did not happen: it is reported failed.
    /// </summary>
    /// <param name="ct">Cancellation</param>
    public async Task RecoverAsync(CancellationToken ct = default)
    {
        // Scoped to this start's clock: only a command taken in before this start could have been in
        // flight when the previous one died.
        try
        {
            foreach (var row in await _store.UnprocessedCommandsAsync(StartedAt, ct))
            {
                _logger.LogWarning("Command {CommandId} on {Topic} did not finish before the restart - " +
                                   "reported failed", row.CommandId, row.Topic);
                await _store.MarkProcessedAsync(row.Id,
                    [
                        CommandReport(row.PlayerId, row.CommandId!.Value, "failed",
                            "interrupted: the device restarted before applying it")
                    ], ct);
                Queued();
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogWarning(ex, "Inbox recovery failed - the next start retries");
        }
    }

    /// <summary>
    /// Keeps what the cloud said exists, per kind and zone rather than collapsed to a watermark.
    /// </summary>
    /// <param name="requested">Store versions from the heartbeat behind it</param>
    public void NoteRequested(IEnumerable<SyncRevisionEntry> requested)
    {
        var next = new Dictionary<(string Kind, Guid ScopeId), long>();
        foreach (var r in requested)
        {
            var kind = SyncKinds.Canonical(r.Kind);
            if (kind != null)
            {
                next[(kind, r.ScopeId)] = r.Revision;
            }
        }

        var now = UtcNow;
        lock (_lock)
        {
            _requested = next;
            _requestedAt = now;
        }
    }

    /// <summary>
    /// The revisions the cloud last said exist, and when they were noted.
    /// </summary>
    public (IReadOnlyList<SyncRevisionEntry> Revisions, DateTime At) Requested
    {
        get
        {
            lock (_lock)
            {
                return (_requested.Select(r => new SyncRevisionEntry(r.Key.Kind, r.Key.ScopeId, r.Value)).ToList(),
                    _requestedAt);
            }
        }
    }

    /// <summary>
    /// Files whether the device could use the latest revisions for <paramref name="kind"/>, and on success
    /// marks its signals read. A kind's failure is deliberately coarse: the error does not say which items
    /// failed, so every requested zone inherits it.
    /// </summary>
    /// <param name="requested">The kind's revisions from the heartbeat behind the signals</param>
    /// <param name="readAt">When the state the outcome rests on was read; signals up to then are marked
    /// read.</param>
    /// <param name="kind">Canonical kind</param>
    /// <param name="scopes">What was being opened against</param>
    /// <param name="success">Every zone was listed and applied</param>
    /// <param name="reason">Shown against a failure</param>
    /// <param name="ct">Cancellation</param>
    public async Task RecordSyncAsync(IReadOnlyList<SyncRevisionEntry> requested, DateTime readAt, string kind,
        IReadOnlyCollection<Guid> scopes, bool success, string? reason = null, CancellationToken ct = default)
    {
        try
        {
            // No current player means there is nothing to write to and nothing to mark as read either.
            var playerId = await _store.CurrentPlayerAsync(ct);
            if (playerId == null)
            {
                return;
            }

            var reports = new List<DeliveryReport>();
            foreach (var scope in scopes.Distinct())
            {
                // A zone without a requested revision is not reported here.
                var entry = requested.FirstOrDefault(r =>
                    r.Kind == kind && r.ScopeId == scope);
                if (entry is not { Revision: > 0 })
                {
                    continue;
                }

                switch (await _store.RecordAsync(playerId.Value, kind, scope, entry.Revision, success, ct))
                {
                    case RevisionChange.Advanced:
                        reports.Add(SignalReport(playerId.Value, kind, scope, entry.Revision, "applied", null));
                        break;
                    case RevisionChange.NewFailure:
                        reports.Add(SignalReport(playerId.Value, kind, scope, entry.Revision, "failed",
                                reason ?? "sync failed"));
                        break;
                }
            }

            if (success)
            {
                await _store.MarkSignalsProcessedAsync(playerId.Value, kind, scopes, readAt, ct);
            }

            await _store.EnqueueAsync(reports, ct);
            if (reports.Count > 0)
            {
                _logger.LogInformation("{Kind}: {Count} revision report(s) queued ({Outcome})", kind,
                    reports.Count, success ? "applied" : "failed");
                Queued();
            }
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogError(ex, "{Kind} sync outcome could not be recorded", kind);
        }
    }

    /// <summary>
    /// What the device currently holds per kind and zone.
    /// </summary>
    /// <param name="ct">Cancellation</param>
    public async Task<IReadOnlyList<SyncRevisionEntry>> AppliedAsync(CancellationToken ct = default)
    {
        try
        {
            var playerId = await _store.CurrentPlayerAsync(ct);
            return playerId == null
                ? []
                // Only those that loaded fully - version 0 is "could not read the file".
                : (await _store.AppliedAsync(playerId.Value, ct))
                .Where(a => a.Revision > 0)
                .Select(a => new SyncRevisionEntry(a.Kind, a.ScopeId, a.Revision))
                .ToList();
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogWarning("Applied revisions could not be read: {Message}", ex.Message);
            return [];
        }
    }

    /// <summary>
    /// What the cloud holds that the device has not applied, compared with <see cref="AppliedAsync"/>.
    /// Only zone-free kinds and this device's zones: another zone's version is not what this device runs.
    /// </summary>
    /// <param name="ct">Cancellation</param>
    public async Task<IReadOnlyList<SyncRevisionEntry>> BehindAsync(CancellationToken ct = default)
    {
        Dictionary<(string Kind, Guid ScopeId), long> requested;
        lock (_lock)
        {
            requested = _requested;
        }

        // Nothing to compare against until the cloud's revisions have been noted.
        if (requested.Count == 0)
        {
            return [];
        }

        try
        {
            var localZones = (await _store.LocalZonesAsync(ct)).ToHashSet();
            var applied = (await AppliedAsync(ct)).ToDictionary(a => (a.Kind, a.ScopeId), a => a.Revision);
            return requested
                .Where(r => !SyncKinds.IsZoneScoped(r.Key.Kind) || localZones.Contains(r.Key.ScopeId))
                // Greater, not different: a cloud version older than the device's is nothing it is behind on.
                .Where(r => r.Value > applied.GetValueOrDefault((r.Key.Kind, r.Key.ScopeId)))
                .Select(r => new SyncRevisionEntry(r.Key.Kind, r.Key.ScopeId, r.Value))
                .OrderBy(r => r.Kind)
                .ThenBy(r => r.ScopeId)
                .ToList();
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogWarning("Revision catch-up could not be worked out: {Message}", ex.Message);
            return [];
        }
    }

    private DeliveryReport CommandReport(Guid playerId, Guid commandId, string stage, string? reason) =>
        new()
        {
            PlayerId = playerId, CommandId = commandId, Stage = stage, Reason = reason, CreatedAt = UtcNow
        };

    private DeliveryReport SignalReport(Guid playerId, string kind, Guid scopeId, long revision, string stage,
        string? reason) =>
        new()
        {
            PlayerId = playerId, Kind = kind, ScopeId = scopeId, Revision = revision, Stage = stage,
            Reason = reason, CreatedAt = UtcNow
        };
}
