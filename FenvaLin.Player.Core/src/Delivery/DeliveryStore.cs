using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Delivery;

/// Persists the offline-first delivery pipeline: the inbox of admitted arrivals, the
/// outbound queue of delivery reports, and the per-player revision ledger recording which
/// replicated bundle revisions this player has finished applying and which one last failed
/// it. Rows are cleaned up once they are no longer needed.
public sealed class DeliveryStore
{
    /// Inbox rows are trimmed after a week, so the database stays bounded.
    internal static readonly TimeSpan ProcessedRetention = TimeSpan.FromDays(7);

    private readonly IServiceScopeFactory _scopeFactory;
    private readonly TimeProvider _clock;

    // Set once the delivery schema has been ensured for this process.
    private volatile bool _schemaReady;

    public DeliveryStore(IServiceScopeFactory scopeFactory, TimeProvider? clock = null)
    {
        _scopeFactory = scopeFactory;
        _clock = clock ?? TimeProvider.System;
    }

    // Stored as UTC `DateTime`, so always UTC even if the provider is handed a local clock.
    internal DateTime UtcNow => _clock.GetUtcNow().UtcDateTime;

    private async Task<T> WithDbAsync<T>(Func<PlayerDbContext, Task<T>> body, CancellationToken ct)
    {
        // Each call gets its own scope and context, so tracked entities never carry over between
        // calls.
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        // The flag is set only after EnsureAsync completes, so if it throws the next call tries
        // again.
        if (!_schemaReady)
        {
            await DeliverySchema.EnsureAsync(db, ct);
            _schemaReady = true;
        }
        return await body(db);
    }

    private Task WithDbAsync(Func<PlayerDbContext, Task> body, CancellationToken ct) =>
        WithDbAsync<bool>(async db => { await body(db); return true; }, ct);

    // ---- Scoping -----------------------------------------------------------------------

    /// The player this device is signed in as, or null before it has ever registered.
    public Task<Guid?> CurrentPlayerAsync(CancellationToken ct = default) =>
        WithDbAsync(async db => (await db.GetConfigAsync(ct: ct))?.PlayerId, ct);

    /// The playlist-zone ids the current player belongs to.
    public Task<IReadOnlyList<Guid>> LocalZonesAsync(CancellationToken ct = default) =>
        WithDbAsync(async db =>
        {
            var raw = (await db.GetConfigAsync(ct: ct))?.ZoneIds ?? "";
            // Blank, unparsable and empty-Guid entries are dropped; with no config the list is
            // empty.
            return (IReadOnlyList<Guid>)raw.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(s => Guid.TryParse(s, out var id) ? id : Guid.Empty)
                .Where(id => id != Guid.Empty)
                .ToList();
        }, ct);

    // ---- Inbound admission -------------------------------------------------------------

    /// Records an arrival: drops it if its id has been seen before, otherwise inserts the
    /// inbox row together with the reports it produced. Both land atomically, so a crash can
    /// never leave a command admitted without its reports, nor reports without their command.
    /// Returns the new inbox id, or null for a duplicate.
    public Task<long?> AdmitAsync(
        InboxMessage message,
        IReadOnlyList<DeliveryReport> reports,
        CancellationToken ct = default) => WithDbAsync<long?>(async db =>
    {
        // The duplicate check spans every player's rows, not just the current one. Only a command
        // carries an id; a signal is never a duplicate.
        if (message.CommandId is { } commandId
            && await db.InboxMessages.AnyAsync(m => m.CommandId == commandId, ct))
            return null;

        db.InboxMessages.Add(message);
        if (reports.Count > 0) db.DeliveryReports.AddRange(reports);

        // Only the unique-index clash on CommandId is reported as a duplicate; any other failure
        // reaches the caller.
        try
        {
            await db.SaveChangesAsync(ct);
            // SaveChanges fills in the generated Id.
            return message.Id;
        }
        catch (DbUpdateException ex) when (ex.InnerException is SqliteException { SqliteExtendedErrorCode: SQLitePCL.raw.SQLITE_CONSTRAINT_UNIQUE })
        {
            // The window between the AnyAsync check and the insert is closed by the unique
            // index on CommandId; whichever loses that race is treated as a duplicate.
            return null;
        }
    }, ct);

    /// Marks an admitted arrival handled and queues whatever reports it produced, as one
    /// unit. Returns false when it is unknown or was already processed.
    public Task<bool> MarkProcessedAsync(
        long inboxId,
        IReadOnlyList<DeliveryReport> reports,
        CancellationToken ct = default) => WithDbAsync(async db =>
    {
        var message = await db.InboxMessages.FirstOrDefaultAsync(m => m.Id == inboxId, ct);
        // An already-processed row returns before its reports are added, so a replay cannot queue
        // them twice.
        if (message is null || message.ProcessedAt is not null) return false;

        message.ProcessedAt = UtcNow;
        // One save commits the processed flag and the downstream reports together: if the
        // process dies in between, neither persists and the row is replayed in full.
        db.DeliveryReports.AddRange(reports);
        await db.SaveChangesAsync(ct);
        return true;
    }, ct);

    /// Marks unprocessed signals of one kind received up to `receivedUpTo` processed without
    /// running them. Rows naming a scope outside `scopes` are left alone; rows without a
    /// scope are always marked.
    public Task MarkSignalsProcessedAsync(
        Guid playerId, string kind, IReadOnlyCollection<Guid> scopes, DateTime receivedUpTo,
        CancellationToken ct = default) => WithDbAsync(async db =>
    {
        // The upper bound is inclusive, unlike the exclusive bound in UnprocessedCommandsAsync.
        var rows = await db.InboxMessages
            .Where(m => m.PlayerId == playerId && m.Kind == kind
                && m.ProcessedAt == null && m.ReceivedAt <= receivedUpTo)
            .ToListAsync(ct);

        var now = UtcNow;
        // A row with no scope is always marked; an empty `scopes` therefore marks only scopeless
        // rows.
        foreach (var m in rows.Where(m => m.ScopeId is not { } s || scopes.Contains(s)))
            m.ProcessedAt = now;
        await db.SaveChangesAsync(ct);
    }, ct);

    /// Commands that were admitted but never processed, received before `receivedBefore`,
    /// oldest first.
    public Task<List<InboxMessage>> UnprocessedCommandsAsync(DateTime receivedBefore, CancellationToken ct = default) =>
        WithDbAsync(db => db.InboxMessages
            .AsNoTracking()
            .Where(m => m.CommandId != null && m.ProcessedAt == null && m.ReceivedAt < receivedBefore)
            .OrderBy(m => m.Id)
            .ToListAsync(ct), ct);

    // ---- Outbound queue ----------------------------------------------------------------

    /// Queues delivery reports durably before they are sent.
    public Task EnqueueAsync(IReadOnlyList<DeliveryReport> reports, CancellationToken ct = default) =>
        reports.Count == 0 ? Task.CompletedTask :
        WithDbAsync(async db =>
        {
            db.DeliveryReports.AddRange(reports);
            await db.SaveChangesAsync(ct);
        }, ct);

    public Task<List<DeliveryReport>> PendingAsync(Guid playerId, int take, CancellationToken ct = default) =>
        WithDbAsync(db => db.DeliveryReports
            .AsNoTracking()
            .Where(r => r.PlayerId == playerId)
            .OrderBy(r => r.Id)
            .Take(take)
            .ToListAsync(ct), ct);

    /// <summary>
    /// An empty id set deletes nothing.
    /// </summary>
    public Task DeleteReportsAsync(IReadOnlyCollection<long> ids, CancellationToken ct = default) =>
        WithDbAsync(db => db.DeliveryReports
            .Where(r => ids.Contains(r.Id))
            .ExecuteDeleteAsync(ct), ct);

    // ---- Revision ledger ---------------------------------------------------------------

    public Task<List<AppliedRevision>> AppliedAsync(Guid playerId, CancellationToken ct = default) =>
        WithDbAsync(db => db.AppliedRevisions
            .AsNoTracking()
            .Where(a => a.PlayerId == playerId)
            .ToListAsync(ct), ct);

    /// Records the outcome observed for one scope's replicated bundle. Returns Unchanged
    /// for a stale event, Advanced when the high-water advanced, NewFailure for a failure on
    /// a revision not yet seen failing.
    public Task<RevisionChange> RecordAsync(
        Guid playerId, string kind, Guid scopeId, long revision, bool success,
        CancellationToken ct = default) => WithDbAsync(async db =>
    {
        var row = await db.AppliedRevisions
            .FirstOrDefaultAsync(a => a.PlayerId == playerId && a.Kind == kind && a.ScopeId == scopeId, ct);
        if (row is null)
        {
            row = new AppliedRevision { PlayerId = playerId, Kind = kind, ScopeId = scopeId };
            db.AppliedRevisions.Add(row);
        }

        RevisionChange change;
        if (success)
        {
            // The early return skips SaveChanges, so a row added just above for this call is
            // dropped with the scope and never stored.
            if (revision <= row.Revision) return RevisionChange.Unchanged;

            row.Revision = revision;
            // A null FailedRevision compares false, so it stays null. A success clears a recorded
            // failure only once it reaches or passes it: with FailedRevision 7, success at 6 keeps
            // it and success at 7 clears it.
            if (row.FailedRevision <= revision) row.FailedRevision = null;
            change = RevisionChange.Advanced;
        }
        else
        {
            // A failure counts only above both the applied high-water and any recorded failure;
            // with none recorded the second bound is 0. With Revision 5 and FailedRevision 7, a
            // failure at 6 or 7 is Unchanged and a failure at 8 becomes the new FailedRevision.
            if (revision <= row.Revision || revision <= row.FailedRevision.GetValueOrDefault())
                return RevisionChange.Unchanged;

            row.FailedRevision = revision;
            change = RevisionChange.NewFailure;
        }

        row.UpdatedAt = UtcNow;
        await db.SaveChangesAsync(ct);
        return change;
    }, ct);

    // ---- Maintenance -------------------------------------------------------------------

    /// Drops rows that are no longer worth keeping: processed arrivals and non-command
    /// arrivals older than the retention, and, when the current player is known, every row
    /// belonging to another player.
    public Task TrimAsync(Guid? currentPlayer, CancellationToken ct = default) =>
        WithDbAsync(async db =>
        {
            // With now at 10 March 12:00 UTC, the cutoff is 3 March 12:00 UTC.
            var cutoff = UtcNow - ProcessedRetention;

            // Unprocessed commands are kept at any age; other unprocessed arrivals go once
            // received before the cutoff.
            await db.InboxMessages
                .Where(m => (m.ProcessedAt != null && m.ProcessedAt < cutoff)
                    || (m.CommandId == null && m.ReceivedAt < cutoff))
                .ExecuteDeleteAsync(ct);

            // Previous owners' rows are stale on a repurposed device; without a current
            // identity there is nothing to tell them apart by.
            if (currentPlayer is { } player)
            {
                // Each ExecuteDeleteAsync commits on its own, outside SaveChanges, so a failure
                // part way leaves the earlier deletes in place.
                await db.InboxMessages
                    .Where(m => m.PlayerId != player)
                    .ExecuteDeleteAsync(ct);
                await db.DeliveryReports
                    .Where(r => r.PlayerId != player)
                    .ExecuteDeleteAsync(ct);
                await db.AppliedRevisions
                    .Where(a => a.PlayerId != player)
                    .ExecuteDeleteAsync(ct);
            }
        }, ct);
}
