/*
 * Wraps a device TimeProvider so that only the local time zone can be swapped for a location's
 * zone, while the current instant, timestamps and timers still come from the device. The
 * constructor restores a saved zone id from a JSON file. Apply checks a new id against the
 * system's zones, swaps it in under a lock, saves it and raises Changed. With no zone held, the
 * device's zone is used.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Scheduling;

public sealed class LocationClock : TimeProvider
{
    public const string FileName = "location-time-zone.json";

    private readonly TimeProvider _device;
    private readonly string _storePath;
    private readonly ILogger<LocationClock> _logger;
    /// <summary>
    /// Volatile so that readers of LocalTimeZone and TimeZoneId see a newly applied zone without
    /// taking the lock; Id and Info are swapped together as one record, so they always match.
    /// </summary>
    private volatile KnownZone? _zone; // null => the device's zone
    private readonly object _lock = new();

    public LocationClock(TimeProvider device, string storePath, ILogger<LocationClock> logger)
    {
        _device = device;
        _storePath = storePath;
        _logger = logger;
        // Runs before the constructor returns, so a saved zone is already in place when
        // LocalTimeZone is first read or Apply is first called.
        Load();
    }

    public string? TimeZoneId => _zone?.Id;

    public event Action? Changed;

    public override TimeZoneInfo LocalTimeZone => _zone?.Info ?? _device.LocalTimeZone;

    // Everything else passes straight through to the device's clock.
    public override DateTimeOffset GetUtcNow() => _device.GetUtcNow();
    public override long GetTimestamp() => _device.GetTimestamp();
    public override long TimestampFrequency => _device.TimestampFrequency;
    public override ITimer CreateTimer(TimerCallback callback, object? state, TimeSpan dueTime, TimeSpan period)
        => _device.CreateTimer(callback, state, dueTime, period);

    /// <summary>
    /// Returns true only when the held zone changed. Blank input, an id unknown to this system, or
    /// the id already held all return false and leave the zone, the file and subscribers untouched;
    /// for example " Europe/Berlin " is trimmed, so it returns false while "Europe/Berlin" is held.
    /// </summary>
    public bool Apply(string? timeZoneId, string source)
    {
        if (string.IsNullOrWhiteSpace(timeZoneId))
        {
            _logger.LogDebug(
                "{Source}: no location time zone - keeping {Zone}",
                source,
                _zone?.Id ?? "(device)");
            return false;
        }

        timeZoneId = timeZoneId.Trim();
        if (!TimeZoneInfo.TryFindSystemTimeZoneById(timeZoneId, out var info))
        {
            _logger.LogWarning(
                "{Source}: location time zone {TimeZone} is unknown on this device - keeping {Zone}",
                source,
                timeZoneId,
                _zone?.Id ?? "(device)");
            return false;
        }

        lock (_lock)
        {
            if (_zone?.Id == timeZoneId)
            {
                return false;
            }

            _logger.LogInformation(
                "{Source}: location time zone {Old} -> {New}",
                source,
                _zone?.Id ?? "(device)",
                timeZoneId);
            _zone = new KnownZone(timeZoneId, info);
            // A failed write is only logged, so the in-memory zone still changes.
            Save(timeZoneId);
        }

        // Raised after the lock is released, so handlers never run while it is held.
        Changed?.Invoke();
        return true;
    }

    private void Load()
    {
        if (_storePath is null || !File.Exists(_storePath))
        {
            return;
        }

        try
        {
            // Malformed JSON or a read failure throws into the catch below, which leaves the
            // device's zone in effect.
            var stored = JsonSerializer.Deserialize<Stored>(File.ReadAllText(_storePath));
            if (string.IsNullOrWhiteSpace(stored?.TimeZone))
            {
                return;
            }

            if (TimeZoneInfo.TryFindSystemTimeZoneById(stored.TimeZone, out var info))
            {
                _zone = new KnownZone(stored.TimeZone, info);
                _logger.LogInformation("Location time zone restored from disk: {TimeZone}", stored.TimeZone);
            }
            else
            {
                _logger.LogWarning(
                    "Stored location time zone {TimeZone} is unknown on this device - using the device's",
                    stored.TimeZone);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Location time zone file {Path} could not be read - using the device's zone", _storePath);
        }
    }

    /// Write the id, not the zone. Runs under _lock, so two concurrent Apply calls never race on
    /// the temp file, and WriteAllText overwrites it. Move with overwrite replaces the stored
    /// file in one step.
    private void Save(string timeZoneId)
    {
        if (_storePath is null)
        {
            return;
        }

        try
        {
            var tmp = _storePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(new Stored(timeZoneId)));
            File.Move(tmp, _storePath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Location time zone file {Path} could not be written", _storePath);
        }
    }

    private sealed record KnownZone(string Id, TimeZoneInfo Info);

    private sealed record Stored(string TimeZone);
}
