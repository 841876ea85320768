using System.Text.Json;
using FenvaLin.Player.Core.Audio;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// One track change the player made locally (next / previous / restart) that the
/// Manager has not heard about yet.
/// </summary>
public sealed record PendingTrackChange(
    Guid Id,
    Guid ZoneId,
    string Action,
    Guid? FromTrackId,
    Guid? ToTrackId,
    DateTimeOffset OccurredAt)
{
    /// <summary>Wire name for a change that skipped past a track.</summary>
    public const string Next = "next";

    /// <summary>Wire name for a change that stepped back to an earlier track.</summary>
    public const string Previous = "previous";

    /// <summary>Wire name for a change that replayed the current track from its start.</summary>
    public const string Restart = "restart";

    /// <summary>Wire name for a change caused by a playlist switch rather than a click.</summary>
    public const string PlaylistSwitch = "playlist-switch";

    /// <summary>
    /// The wire name for a step result, or null for an outcome that made no track
    /// change. The engine already names <see cref="TrackChangeOutcome.Restarted"/>
    /// and <see cref="TrackChangeOutcome.Changed"/> apart, so the detail is not
    /// re-derived from the track ids here.
    /// </summary>
    public static string? ActionOf(TrackChangeResult result) => result.Outcome switch
    {
        TrackChangeOutcome.Restarted => Restart,
        TrackChangeOutcome.Changed => result.Step == TrackStep.Previous ? Previous : Next,
        _ => null,
    };
}

/// <summary>
/// Track changes made on the player and not yet confirmed by the Manager.
/// </summary>
/// <remarks>
/// Entries are removed per item once confirmed, so anything missed waits for the
/// next sync. The queue lives in memory and on disk, so a change is not lost if
/// the player restarts while the Manager is unreachable - it is restored from the
/// file on the next launch. A file that cannot be read leaves the queue empty.
/// </remarks>
public sealed class TrackChangeQueue
{
    /// <summary>Side-car file that carries unsent changes across a restart.</summary>
    public const string FileName = "track-changes.json";

    /// <summary>
    /// The most changes the queue keeps when the Manager stays unreachable;
    /// overflowing drops the oldest.
    /// </summary>
    public const int MaxPending = 500;

    private readonly TimeProvider _clock;
    private readonly string? _storePath;
    private readonly ILogger<TrackChangeQueue> _logger;
    private readonly object _lock = new();
    /// <summary>
    /// Held in the order changes were enqueued, oldest first; every access goes through _lock.
    /// </summary>
    private readonly List<PendingTrackChange> _pending = [];

    public TrackChangeQueue(TimeProvider clock, string? storePath, ILogger<TrackChangeQueue> logger)
    {
        _clock = clock;
        _storePath = storePath;
        _logger = logger;
        Load();
    }

    public bool HasPending { get { lock (_lock) return _pending.Count > 0; } }

    /// <summary>The unsent changes, in the order they happened. A snapshot: entries added afterwards wait for the next drain.</summary>
    public IReadOnlyList<PendingTrackChange> Pending() { lock (_lock) return [.. _pending]; }

    /// <summary>
    /// Records a step result as a pending change; returns false for an outcome
    /// that made no track change, which also tells the caller to send nothing.
    /// </summary>
    public bool Add(System.Guid zoneId, TrackChangeResult result)
    {
        // An outcome with no wire name queues nothing and writes no file.
        var action = PendingTrackChange.ActionOf(result);
        if (action is null) return false;
        Enqueue(zoneId, action, result.FromTrackId, result.ToTrackId);
        return true;
    }

    /// <summary>Records a playlist switch the player made for the zone.</summary>
    public void AddPlaylistSwitch(System.Guid zoneId, Guid? fromTrackId, Guid? toTrackId) =>
        Enqueue(zoneId, PendingTrackChange.PlaylistSwitch, fromTrackId, toTrackId);

    private void Enqueue(Guid zoneId, string action, Guid? fromTrackId, Guid? toTrackId)
    {
        // The Id is what a confirmation passes back to Remove. Id and time are taken before the
        // lock, so list order follows whichever caller locks first.
        var change = new PendingTrackChange(Guid.NewGuid(), zoneId, action,
            fromTrackId, toTrackId, _clock.GetUtcNow());
        lock (_lock)
        {
            _pending.Add(change);
            // Each add grows the list by one, but a restored file is not capped: 600 restored
            // entries plus one add gives 601, and the 101 oldest are dropped.
            if (_pending.Count > MaxPending)
            {
                var dropped = _pending.Count - MaxPending;
                _pending.RemoveRange(0, dropped);
                _logger.LogWarning(
                    "Track change queue full - {Count} oldest change(s) dropped unsent", dropped);
            }
            // Every add rewrites the whole file, inside the lock so two writes never interleave.
            Save();
        }
    }

    /// <summary>Removes changes the Manager confirmed receiving; anything not listed waits for the next sync.</summary>
    public void Remove(IReadOnlyCollection<System.Guid> ids)
    {
        // An empty confirmation returns before taking the lock or touching the file.
        if (ids.Count == 0) return;
        lock (_lock)
        {
            // RemoveAll counts the removed entries, so the rewrite is skipped
            // when none of the finished ids are in the queue.
            if (_pending.RemoveAll(c => ids.Contains(c.Id)) > 0) Save();
        }
    }

    public void Clear()
    {
        lock (_lock)
        {
            // Already empty, so no rewrite.
            if (_pending.Count == 0) return;
            _pending.Clear();
            Save();
        }
    }

    private void Load()
    {
        if (_storePath is null || !File.Exists(_storePath)) return;
        try
        {
            // Restored entries keep their Ids and times, so a later confirmation can still remove
            // them.
            var restored = JsonSerializer.Deserialize<List<PendingTrackChange>>(File.ReadAllText(_storePath));
            // A file holding JSON null leaves the queue empty without a warning.
            if (restored is null) return;
            _pending.AddRange(restored);
            _logger.LogInformation(
                "Track change queue restored from disk: {Count} change(s)", _pending.Count);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Track change file {Path} could not be read - starting empty", _storePath);
        }
    }

    private void Save()
    {
        // Without a store path the queue is memory-only and lost on restart.
        if (_storePath is null) return;
        try
        {
            // Written to a temp file and moved over the old one, so a crash
            // mid-write never leaves a half-written file for the next launch.
            var tmp = _storePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(_pending));
            File.Move(tmp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            // The in-memory list stays intact; the next successful Save writes all of it,
            // including this change.
            _logger.LogWarning(ex, "Track change file {Path} could not be written", _storePath);
        }
    }
}
