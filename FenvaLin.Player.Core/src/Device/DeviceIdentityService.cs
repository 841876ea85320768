using System.Runtime.InteropServices;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Manages a durable, anonymous device ID.
///
/// A Windows reinstall wipes %LOCALAPPDATA%, and each install used to mint a
/// fresh GUID – so every reinstall created a duplicate Player record.
/// Three layers now make the ID survive that: the database, then the per-user
/// backup file, then the device-bound anchor (which outlasts a reinstall).
/// </summary>
public class DeviceIdentityService(
    PlayerDbContext db,
    ILogger<DeviceIdentityService> logger,
    IDeviceIdAnchor anchor,
    IHostDeviceName hostName,
    string? backupFilePath = null) : IDeviceIdentity
{
    public const string MacOsName = "macOS";

    /// <summary>
    /// Logged when the device-bound anchor holds a different ID than the one in use.
    /// </summary>
    public static readonly EventId NotAnchoredEvent = new(4013, "DeviceIdNotAnchored");

    /// <summary>
    /// The device ID already checked against the anchor in this process.
    /// </summary>
    private static string? s_anchorChecked;

    private readonly string _backupFilePath = backupFilePath ?? DefaultBackupFilePath(Environment.GetFolderPath);

    public async Task<string> GetDeviceIdAsync()
    {
        var config = await db.GetConfigAsync(track: true);

        // An empty stored ID is treated as absent and goes through recovery.
        if (config?.DeviceId is { Length: > 0 } existingId)
        {
            EnsureAnchored(existingId);
            return existingId;
        }

        // Recover over the fallbacks: the per-user backup file, then the
        // device-bound anchor. New identities are minted only for truly new devices.
        var restored = ReadDeviceIdFromFile();
        var restoredFrom = "backup file";
        // The backup file wins over the anchor. A missing file, or one that is empty after
        // trimming, falls through to the anchor.
        if (string.IsNullOrEmpty(restored))
        {
            restored = ReadAnchor();
            restoredFrom = "device anchor";
        }

        if (!string.IsNullOrEmpty(restored))
        {
            logger.LogInformation("Restored device ID from {Source}: {DeviceId}", restoredFrom, restored);
            // Persisting writes both the DB row and the backup file, so the next call takes the
            // database path.
            await PersistAsync(config, restored);
            EnsureAnchored(restored);
            return restored;
        }

        var deviceId = Guid.NewGuid().ToString();
        await PersistAsync(config, deviceId);
        EnsureAnchored(deviceId);

        logger.LogInformation("Generated new device ID: {DeviceId}", deviceId);
        return deviceId;
    }

    /// <summary>
    /// The backend refused this identity as belonging to another device. Switches
    /// to the device-bound anchor when it differs, otherwise to a fresh ID, drops
    /// the pairing state and re-anchors.
    /// </summary>
    public async Task<string?> ResetClonedIdentityAsync(string rejectedDeviceId, CancellationToken ct = default)
    {
        var config = await db.GetConfigAsync(ct, true);
        // A stale rejection for an ID already replaced changes nothing, so one rejected ID is
        // replaced at most once.
        if (config is null || config.DeviceId != rejectedDeviceId)
            return null;

        // Prefer the device-bound anchor when it differs from the rejected identity.
        var anchored = ReadAnchor();
        // Ordinal match: an anchor equal to the rejected ID is never reused, and a fresh GUID is
        // minted instead.
        var fresh = !string.IsNullOrEmpty(anchored) && !string.Equals(anchored, rejectedDeviceId, StringComparison.Ordinal)
            ? anchored
            : Guid.NewGuid().ToString();

        config.DeviceId = fresh;
        // An unpaired row drops all pairing state. A paired row keeps its pairing and loses only
        // the token.
        if (!config.IsPaired)
            config.ClearPairing();
        else
            config.ClearToken(); // the token was issued for the identity we lost
        await db.SaveChangesAsync(ct);

        WriteDeviceIdToFile(fresh);
        // Cleared so EnsureAnchored re-reads and writes the anchor for the new ID even if this
        // process had already checked it.
        s_anchorChecked = null;
        EnsureAnchored(fresh);

        logger.LogWarning(DeviceRejection.ClonedEvent, "Device identity {Rejected} belongs to another device - " +
                          "replaced with {DeviceId}; this device pairs as a new one",
            rejectedDeviceId, fresh);
        return fresh;
    }

    private async Task PersistAsync(DeviceConfig? config, string deviceId)
    {
        // A new row records OS and hardware info as they are at the moment the ID is first stored.
        if (config is null)
        {
            config = new DeviceConfig
            {
                DeviceId = deviceId,
                OsName = GetOsName(),
                OsVersion = GetOsVersion(),
                HardwareInfo = GetHardwareInfo(),
                CreatedAt = DateTime.UtcNow
            };
            db.DeviceConfig.Add(config);
        }
        else
        {
            // The local row survived but carried no device ID
            config.DeviceId = deviceId;
        }

        // The DB is saved before the backup file. A failed file write is only logged at debug
        // level and does not undo the save.
        await db.SaveChangesAsync();
        WriteDeviceIdToFile(deviceId);
    }

    private string? ReadAnchor()
    {
        try
        {
            return anchor.Read();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "Could not read the device ID anchor");
            return null;
        }
    }

    private void EnsureAnchored(string deviceId)
    {
        // The checked ID is held in a static field, so the anchor is checked once per ID per
        // process, across all instances.
        if (s_anchorChecked == deviceId)
            return;

        var current = ReadAnchor();
        // A missing or different anchor is overwritten with the ID in use.
        if (current is null || !string.Equals(current, deviceId, StringComparison.Ordinal))
        {
            try
            {
                anchor.Write(deviceId);
            }
            catch (Exception ex)
            {
                logger.LogWarning(ex, "Could not anchor the device ID");
            }

            // Re-read to confirm the write actually took.
            current = ReadAnchor();
        }

        // A player whose anchor cannot be read stays silent here.
        if (current is not null && !string.Equals(current, deviceId, StringComparison.Ordinal))
        {
            logger.LogWarning(NotAnchoredEvent,
                "Device ID {DeviceId} is not anchored (device-bound ID is {Anchored}); " +
                "a reinstall will register as a new device",
                deviceId, current);
        }

        // Marked as checked even after a failed write, so the not-anchored warning appears at most
        // once per ID per process.
        s_anchorChecked = deviceId;
    }

    /// <summary>
    /// Reads device ID from backup file in LocalAppData (outside PlayerInstall, survives install/upgrade).
    /// </summary>
    private string? ReadDeviceIdFromFile()
    {
        try
        {
            var path = _backupFilePath;
            if (File.Exists(path))
                return File.ReadAllText(path).Trim();
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Could not read device ID backup file");
        }
        return null;
    }

    /// <summary>
    /// Writes device ID to backup file in LocalAppData (outside PlayerInstall, survives install/upgrade).
    /// </summary>
    private void WriteDeviceIdToFile(string deviceId)
    {
        try
        {
            var path = _backupFilePath;
            var dir = Path.GetDirectoryName(path);
            // GetDirectoryName returns null for a root path, and then no directory is created.
            if (dir != null)
                Directory.CreateDirectory(dir);
            File.WriteAllText(path, deviceId);
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Could not write device ID backup file");
        }
    }

    /// <summary>
    /// The default backup file in the player's local data folder.
    /// </summary>
    internal static string DefaultBackupFilePath(SpecialFolderLookup lookup) =>
        Path.Combine(PlayerDirectories.Local(lookup), ".device-id");

    public string GetOsName()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return "Windows";
        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return MacOsName;
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux)) return "Linux";
        // Other platforms report the full runtime OS description instead of a short name.
        return RuntimeInformation.OSDescription;
    }

    public string GetOsVersion()
    {
        return Environment.OSVersion.Version.ToString();
    }

    public string GetHardwareInfo()
    {
        return hostName.Read();
    }
}
