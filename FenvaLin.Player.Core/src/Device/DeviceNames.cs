using System.Text.Json;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// The names the server gives this player, its organization and its location, kept in a small
/// file so they show before the first answer after a restart. Without a server name the device
/// shows its host name.
/// </summary>
public sealed class DeviceNames
{
    public const string FileName = "device-names.json";

    private readonly object _lock = new();
    private readonly string? _jsonPath;
    private readonly ILogger<DeviceNames> _logger;
    private readonly IHostDeviceName _host;

    private Stored _names = Stored.Empty;

    public DeviceNames(string? jsonPath, ILogger<DeviceNames> logger, IHostDeviceName host)
    {
        _jsonPath = jsonPath;
        _logger = logger;
        _host = host;
        // Runs before the object is shared, so it reads the file without the lock.
        Load();
    }

    /// <summary>The server's name for this device, else the host name.</summary>
    public string DisplayDevice
    {
        get
        {
            var device = Device;
            if (device is not null)
                return device;
            try
            {
                return _host.Read();
            }
            catch (Exception ex)
            {
                _logger.LogDebug(ex, "Host name could not be read");
                return string.Empty;
            }
        }
    }

    /// <summary>The server's name for this device; null until it has named it.</summary>
    public string? Device
    {
        get { lock (_lock) return _names.DeviceName; }
    }

    public string? Organization
    {
        get { lock (_lock) return _names.OrganizationName; }
    }

    public string? Location
    {
        get { lock (_lock) return _names.LocationName; }
    }

    /// <summary>Raised after the names actually change, on the caller's thread.</summary>
    public event Action? Changed;

    /// <summary>
    /// Takes the names from a server answer. Blank names count as none.
    /// </summary>
    public void Apply(string? deviceName, string? organizationName, string? locationName)
    {
        var next = new Stored(Clean(deviceName), Clean(organizationName), Clean(locationName));
        lock (_lock)
        {
            if (next == _names)
                return;
            _names = next;
            Save(next);
        }

        Changed?.Invoke();
    }

    /// <summary>Forgets every server name, as on unpairing.</summary>
    public void Clear() => Apply(null, null, null);

    private static string? Clean(string? name) => string.IsNullOrWhiteSpace(name) ? null : name.Trim();

    private void Load()
    {
        // A null path keeps the names in memory only.
        if (_jsonPath is null || !File.Exists(_jsonPath))
            return;

        try
        {
            _names = JsonSerializer.Deserialize<Stored>(File.ReadAllText(_jsonPath)) ?? Stored.Empty;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device names file {Path} could not be read - no names known", _jsonPath);
        }
    }

    private void Save(Stored names)
    {
        if (_jsonPath is null)
            return;

        try
        {
            // Write-then-rename so a crash mid-write cannot leave the file half-written.
            var temp = _jsonPath + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(names));
            File.Move(temp, _jsonPath, overwrite: true);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Device names file {Path} could not be written", _jsonPath);
        }
    }

    private sealed record Stored(string? DeviceName, string? OrganizationName, string? LocationName)
    {
        public static readonly Stored Empty = new(null, null, null);
    }
}
