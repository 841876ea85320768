using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// When each configured zone was first here — recorded to a small JSON file,
/// because plays alone cannot tell (a zone often airs nothing). Zones that
/// leave the configuration are dropped from the file.
/// </summary>
public sealed class ZoneFirstSeen
{
    public const string FileName = "zone-first-seen.json";

    private readonly object _lock = new();
    private readonly string? _storePath;
    private readonly ILogger<ZoneFirstSeen> _logger;
    /// <summary>
    /// A null value means here at an unknown moment; an absent key means not recorded. Of returns
    /// null for both.
    /// </summary>
    private Dictionary<Guid, DateTimeOffset?> _zones = new();

    public ZoneFirstSeen(string? storePath, ILogger<ZoneFirstSeen> logger)
    {
        _storePath = storePath;
        _logger = logger;
        Load();
    }

    /// <summary>The moment a zone was first here; unknown is null.</summary>
    public DateTimeOffset? Of(Guid zoneId)
    {
        lock (_lock) return _zones.GetValueOrDefault(zoneId);
    }

    /// <summary>
    /// Records zones that were already here at an unknown moment. Never
    /// changes what is already recorded.
    /// </summary>
    public void NoteAlreadyHere(IEnumerable<Guid> zoneIds)
    {
        lock (_lock)
        {
            var changed = false;
            foreach (var id in zoneIds)
                changed |= _zones.TryAdd(id, null);
            // Writes only when something changed, so repeated calls with the same zones cost no
            // file write.
            if (changed) Save();
        }
    }

    /// <summary>
    /// One moment for every configured zone not yet recorded, and the store
    /// follows the configuration exactly — a zone deleted drops here too.
    /// </summary>
    public void NoteList(IReadOnlyCollection<Guid> zoneIds, DateTimeOffset at)
    {
        lock (_lock)
        {
            var changed = false;
            foreach (var id in zoneIds)
                changed |= _zones.TryAdd(id, at);
            // The keys are snapshotted with ToList because removing while enumerating the
            // dictionary would throw.
            foreach (var gone in _zones.Keys.Where(z => !zoneIds.Contains(z)).ToList())
                changed |= _zones.Remove(gone);
            if (changed) Save();
        }
    }

    private void Load()
    {
        // With no store path the record lives only in memory, and Save does nothing.
        if (_storePath is null || !File.Exists(_storePath))
            return;
        try
        {
            // A JSON null literal yields an empty map. On a read failure the map stays empty, and
            // the next Save replaces the file.
            _zones = JsonSerializer.Deserialize<Dictionary<Guid, DateTimeOffset?>>(
                         File.ReadAllText(_storePath))
                     ?? new Dictionary<Guid, DateTimeOffset?>();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Zone first-seen file {Path} could not be read - no moments known", _storePath);
        }
    }

    /// <summary>
    /// Callers hold _lock, so the map is not changing while it is serialized.
    /// </summary>
    private void Save()
    {
        if (_storePath is null) return;
        try
        {
            // Write-temp-then-move: File.Move replaces the destination on
            // both Windows and Linux, and a reader never sees a torn file.
            var tmp = _storePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(_zones));
            File.Move(tmp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Zone first-seen file {Path} could not be written", _storePath);
        }
    }
}
