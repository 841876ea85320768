using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The time of the player's last successful sync, kept in its own small file.
/// </summary>
public sealed class LastSyncState
{
    public const string FileName = "last-sync.json";

    private readonly object _lock = new();
    private readonly TimeProvider _clock;
    private readonly string? _storePath;
    private readonly ILogger<LastSyncState> _logger;

    private DateTimeOffset? _lastSuccessAt;

    public LastSyncState(TimeProvider clock, string? storePath, ILogger<LastSyncState> logger)
    {
        _clock = clock;
        _storePath = storePath;
        _logger = logger;
        // Runs before the object is shared, so it reads the file without the lock.
        Load();
    }

    /// <summary>When the last successful sync finished; <see langword="null"/> if none has.</summary>
    public DateTimeOffset? LastSuccessAt { get { lock (_lock) return _lastSuccessAt; } }

    /// <summary>Raised after the time is recorded.</summary>
    public event Action? Changed;

    /// <summary>Records a successful sync finishing now, on the injected <see cref="TimeProvider"/>.</summary>
    public void MarkSucceeded()
    {
        var now = _clock.GetUtcNow();
        lock (_lock)
        {
            _lastSuccessAt = now;
            // Saving under the lock keeps two calls from writing the same .tmp file at once.
            Save(now);
        }

        // Raised outside the lock, so handlers never hold it; a failed save still raises it,
        // because the time is kept in memory.
        Changed?.Invoke();
    }

    private void Load()
    {
        // A null path keeps the time in memory only.
        if (_storePath is null || !File.Exists(_storePath))
        {
            return;
        }

        try
        {
            // A file holding JSON null gives no time; unreadable content is logged and treated as
            // no sync.
            _lastSuccessAt = System.Text.Json.JsonSerializer
                .Deserialize<Stored>(File.ReadAllText(_storePath))?.LastSuccessAt;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Last sync file {Path} could not be read - no last sync known", _storePath);
        }
    }

    private void Save(DateTimeOffset at)
    {
        if (_storePath is null)
        {
            return;
        }

        try
        {
            // Write-then-rename so a crash mid-write cannot leave the file half-written.
            var temp = _storePath + ".tmp";
            File.WriteAllText(temp, System.Text.Json.JsonSerializer.Serialize(new Stored(at)));
            File.Move(temp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex,
                "Last sync file {Path} could not be written", _storePath);
        }
    }

    private sealed record Stored(DateTimeOffset LastSuccessAt);
}
