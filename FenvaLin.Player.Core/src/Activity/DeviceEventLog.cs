/*
 * Keeps the device's event rows in memory, newest first, and writes the whole list to a JSON file
 * after every change. Append adds one-off rows, while Open and Close manage rows that stay open
 * until closed, matched by type and zone. Every change happens under one lock and is saved while
 * that lock is held, and Changed is raised only after the lock is released. The constructor loads
 * the file, so rows left open before a restart stay open.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// The device's own record of what happened, kept on disk so that it survives a restart.
///
/// Open rows are the ones a question is about; they never age out. The bound applies to
/// closed rows only.
///
/// Thread-safe.
/// </summary>
public sealed class DeviceEventLog
{
    public const string FileName = "device-events.json";
    public const int MaxEvents = 500;

    /// <summary>
    /// Enum values are written by name, so the file holds names rather than numbers.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        Converters = { new JsonStringEnumConverter<ActivityEventType>() },
    };

    private readonly TimeProvider _clock;
    private readonly string? _storePath;
    private readonly ILogger<DeviceEventLog> _logger;
    private readonly object _lock = new();

    private List<DeviceEvent> _events = [];

    public DeviceEventLog(TimeProvider clock, string? storePath, ILogger<DeviceEventLog> logger)
    {
        _clock = clock;
        _storePath = storePath;
        _logger = logger;

        Load();
    }

    public event Action? Changed;

    public IReadOnlyList<DeviceEvent> Snapshot()
    {
        // Returns a copy, so callers can enumerate it without holding the lock.
        lock (_lock) return _events.ToArray();
    }

    /// <summary>A thing that happened once and has no duration.</summary>
    public void Append(
        ActivityEventType type,
        string? name = null,
        string? zoneName = null,
        Guid? zoneId = null,
        int number = 0,
        Guid? announcementId = null,
        DateTimeOffset? at = null)
    {
        lock (_lock)
        {
            Insert(new DeviceEvent(Guid.NewGuid(), type, at ?? _clock.GetUtcNow(), null,
                name, zoneName, zoneId, number, announcementId));
            Save();
        }

        // Raised outside the lock, so handlers do not run while the lock is held.
        Changed?.Invoke();
    }

    /// <summary>
    /// Starts a condition, or - when that condition is already open - updates its detail.
    /// </summary>
    public void Open(
        ActivityEventType type,
        Guid? zoneId = null,
        string? name = null,
        string? zoneName = null,
        int number = 0,
        DateTimeOffset? since = null)
    {
        lock (_lock)
        {
            // A null zoneId matches only rows whose zone is also null.
            int open = _events.FindIndex(e => e.IsOpen && e.Type == type && e.ZoneId == zoneId);
            if (open >= 0)
            {
                DeviceEvent existing = _events[open];
                // Unchanged detail returns before Save and Changed, so a repeated Open neither
                // rewrites the file nor notifies. ZoneName is neither compared nor updated.
                if (existing.Name == name && existing.Number == number) return;

                _events[open] = existing with { Name = name, Number = number };
            }
            else
            {
                Insert(new DeviceEvent(Guid.NewGuid(), type, since ?? _clock.GetUtcNow(), null,
                    name, zoneName, zoneId, number));
            }

            Save();
        }

        Changed?.Invoke();
    }

    public void Close(ActivityEventType type, Guid? zoneId = null)
    {
        lock (_lock)
        {
            int open = _events.FindIndex(e => e.IsOpen && e.Type == type && e.ZoneId == zoneId);
            // With no open row, nothing is saved and Changed is not raised.
            if (open < 0) return;

            _events[open] = _events[open] with { EndedAt = _clock.GetUtcNow() };
            Save();
        }

        Changed?.Invoke();
    }

    /// <summary>
    /// Empties the recorded history. The operator's good-as-new.
    /// </summary>
    public void Clear()
    {
        lock (_lock)
        {
            if (_events.Count == 0) return;

            _events = [];
            Save();
        }

        Changed?.Invoke();
    }

    private void Insert(DeviceEvent row)
    {
        // Keeps the list newest first. With At values [10, 8, 5], a row at 7 goes to index 2, a
        // row at 12 goes to index 0, and a row at 3 finds no index and is appended.
        int index = _events.FindIndex(e => e.At <= row.At);
        _events.Insert(index < 0 ? _events.Count : index, row);

        // Oldest first, and closed rows only - open rows are kept whatever their age.
        for (int i = _events.Count - 1; i >= 0 && _events.Count > MaxEvents; i--)
        {
            // Walking from the end removes the oldest closed rows first and stops once the list is
            // back to MaxEvents. If every row is open, the list stays above the bound.
            if (!_events[i].IsOpen) _events.RemoveAt(i);
        }
    }

    private void Load()
    {
        if (_storePath is null || !File.Exists(_storePath)) return;

        try
        {
            // A file holding JSON null gives an empty list. On a read error the list stays empty
            // and a warning is logged.
            _events = JsonSerializer.Deserialize<List<DeviceEvent>>(File.ReadAllText(_storePath), JsonOptions) ?? [];
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device event file {Path} could not be read - starting empty", _storePath);
        }
    }

    private void Save()
    {
        if (_storePath is null) return;

        try
        {
            // Writing to a temporary file and then moving it over the target leaves the previous
            // file whole if the write fails. The in-memory list is kept either way.
            string temp = _storePath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_events, JsonOptions));
            File.Move(temp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device event file {Path} could not be written", _storePath);
        }
    }
}
