/*
 * Device settings and state keyed by a string Id; PlayerDbContext.GetConfigAsync reads the first
 * row ordered by Id. The row holds the refresh and device tokens and pairing flag, and the stored
 * manifest JSON with its version, schema version and revision. It also keeps the last sync time, a
 * playback interval defaulting to 300 and global volume defaulting to 100, screensaver, overlay
 * and window settings, reported and resource snapshots, device model and version, resolution and
 * backend URL.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class DeviceConfig
{
    public string Id { get; set; } = null!;
    public string? RefreshToken { get; set; }
    public string? LastKnownEmail { get; set; }
    public string? DeviceToken { get; set; }
    public bool DevicePaired { get; set; }
    public string? ManifestJson { get; set; }
    public DateTime? ManifestVersion { get; set; }
    public int ManifestSchemaVersion { get; set; }
    public long? ManifestRevision { get; set; }
    public DateTime? LastSyncAt { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;

    public int PlaybackIntervalSeconds { get; set; } = 300;
    public int GlobalVolume { get; set; } = 100;

    public string? SavedScreensaverJson { get; set; }

    public string? ScreensaverRepairedFor { get; set; }

    public TimeSpan? ApiClockOffset { get; set; }

    public bool OverlayEnabled { get; set; }

    public bool WindowMode { get; set; } = true;

    public string? ReportedJson { get; set; }
    public DateTime? ReportedAt { get; set; }

    public string? DeviceModel { get; set; }
    public string? ResourceInfoJson { get; set; }
    public DateTime? ResourceInfoAt { get; set; }

    public string? DeviceVersion { get; set; }

    public string? ResolutionName { get; set; }
    public int? ResolutionWidth { get; set; }
    public int? ResolutionHeight { get; set; }
    public string? BackendUrl { get; set; }
}
