using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace FenvaLin.Player.Core.Services;

/// <summary>
/// The player's local, authoritative set of playlists it must not replay until
/// they are corrected on the server - owned and persisted by the player.
/// <list type="bullet">
/// <item><description>
/// The set is replaced wholesale by every answer of the daily check-in except a
/// legacy answer that shared no set (nothing came back - the set is left
/// alone).
/// </description></item>
/// <item><description>
/// Between check-ins hub pushes replace the set, guarded by a monotonic
/// <c>occurredAt</c> epoch so an out-of-order older push never overwrites a
/// newer state.
/// </description></item>
/// </list>
/// </summary>
public class UnplayablePlaylistState
{
    /// <summary>
    /// Epoch of the last accepted push, restored from and saved to the file. Read and written only
    /// under _lock.
    /// </summary>
    private long _lastOccurredAtMs;
    public const string FileName = "unplayable-playlists.json";

    private readonly object _lock = new();
    private readonly string? _storePath;
    private readonly ILogger<UnplayablePlaylistState> _logger;

    // The daily check runs on a background tick while hub pushes can arrive on
    // the hub's own threads, so ingestion mutates from more than one thread.
    // All writers - and the compare-then-write epoch guard below - run under
    // _lock. Readers take the snapshot lock-free: the reference is published
    // atomically whole and the contents are immutable, so catching the old and
    // the new set are both fine, but OTHER state (_lastOccurredAtMs) is
    // unsynchronized and must not be read outside the lock.
    private volatile IReadOnlySet<Guid> _ids = new HashSet<Guid>();

    /// <param name="storePath">The file holding the set; null for an in-memory
    /// one (tests). Restored synchronously from that file.</param>
    public UnplayablePlaylistState(string? storePath, ILogger<UnplayablePlaylistState> logger)
    {
        _storePath = storePath;
        _logger = logger;
        // Loaded before any handler can subscribe, so a restored set raises no Changed.
        Load();
    }

    /// <summary>The current set. The snapshot is immutable - read freely.</summary>
    public IReadOnlySet<Guid> PlaylistIds => _ids;

    public bool IsUnplayable(Guid playlistId) => _ids.Contains(playlistId);

    /// <summary>
    /// Raised after the set actually changes - the guard stops zones on a
    /// newly listed playlist and resolves once an entry is lifted.
    /// </summary>
    public event Action? Changed;

    /// <summary>
    /// Applies a daily check-in's unplayable set, replacing any prior value.
    /// A legacy answer that shared no set (null) leaves the last known value in
    /// place.
    /// </summary>
    public void ApplyCheckin(IReadOnlyCollection<Guid>? playlistIds)
    {
        // Null keeps the current set. An empty collection is a real answer and clears it.
        if (playlistIds is null)
        {
            _logger.LogDebug("Check-in did not report unplayable playlists - keeping last known ({Count})",
                _ids.Count);
            return;
        }
        bool changed;
        lock (_lock)
        {
            changed = Set(playlistIds, "check-in");
            if (changed)
            {
                // A check-in saves only on a change and leaves the push epoch untouched.
                Save();
            }
        }
        // Raised outside the lock, so handlers never run while holding it.
        if (changed)
        {
            Changed?.Invoke();
        }
    }

    /// <summary>
    /// Applies a hub <c>unplayable_playlists</c> push, guarded by its
    /// <c>occurredAt</c> epoch: an older push arriving late is dropped rather
    /// than overwriting a newer state. Returns whether the push was applied.
    /// </summary>
    public bool ApplyCommand(IReadOnlyCollection<Guid> playlistIds, long occurredAtUnixMs)
    {
        bool applied;
        lock (_lock)
        {
            // Strictly older pushes are dropped and an equal epoch is applied. Example: after
            // 1000, a push at 999 is ignored and one at 1000 is applied.
            if (occurredAtUnixMs < _lastOccurredAtMs)
            {
                _logger.LogInformation(
                    "unplayable_playlists at {OccurredAt} is older than the last applied ({LastOccurredAt}) - ignored",
                    occurredAtUnixMs, _lastOccurredAtMs);
                return false;
            }

            // The epoch advances even when the set comes out unchanged.
            _lastOccurredAtMs = occurredAtUnixMs;
            applied = Set(playlistIds, "push");
            // Saved unconditionally so the new epoch is persisted with the set.
            Save();
        }
        if (applied)
        {
            Changed?.Invoke();
        }
        // True for any accepted push, whether or not the set changed.
        return true;
    }

    private bool Set(IReadOnlyCollection<Guid> playlistIds, string source)
    {
        // Guid.Empty is dropped and duplicates collapse. Example: {A, A, Empty} becomes {A}.
        var next = playlistIds.Where(id => id != Guid.Empty).ToHashSet();

        if (next.SetEquals(_ids))
        {
            return false;
        }

        // Counted against the old set before the swap. Example: {A, B} to {B, C} logs +1 / -1.
        var added = next.Count(id => !_ids.Contains(id));
        var removed = _ids.Count(id => !next.Contains(id));
        // A fresh set is published and never mutated afterwards, which keeps lock-free reads
        // consistent.
        _ids = next;
        _logger.LogWarning(
            "Unplayable playlists changed ({Source}): {Count} in set (+{Added} / -{Removed}) - zones on them stop, lifted ones play again",
            source, next.Count, added, removed);
        return true;
    }

    // -- persistence ---------------------------------------------------------

    private void Load()
    {
        if (_storePath is null || !File.Exists(_storePath))
        {
            return;
        }

        try
        {
            var stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(_storePath));
            // A file without a set leaves the set empty and the epoch at 0.
            if (stored?.PlaylistIds is not null)
            {
                _ids = stored.PlaylistIds.Where(id => id != Guid.Empty).ToHashSet();
                _lastOccurredAtMs = stored.OccurredAt;
                _logger.LogInformation("Unplayable playlists restored from disk: {Count}", _ids.Count);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Unplayable playlist file {Path} could not be read - starting with an empty set", _storePath);
        }
    }

    // Written through a temp file and moved over the target - a power cut
    // mid-write leaves the previous file rather than a truncated one the
    // player would "restore" from.
    private void Save()
    {
        if (_storePath is null)
        {
            return;
        }

        try
        {
            // The temp file sits beside the target, so the move replaces it in one step.
            var temp = _storePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(new Stored(_ids.ToArray(), _lastOccurredAtMs)));
            File.Move(temp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            // A failed write is only logged; the in-memory set keeps the change.
            _logger.LogWarning(ex, "Unplayable playlist file {Path} could not be written", _storePath);
        }
    }

    private sealed record Stored(Guid[] PlaylistIds, long OccurredAt);
}
