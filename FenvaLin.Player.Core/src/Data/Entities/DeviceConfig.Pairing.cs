/*
 * Holds the player's device configuration: identity, pairing and tenancy ids, auth token, broker
 * settings, cached hours and timing settings. IsPaired needs both an accepted status string and a
 * PlayerId. ClearPairing resets the pairing fields and then calls ClearToken, while ClearToken
 * alone leaves pairing untouched.
 */
using FenvaLin.Player.Core.Pairing;

namespace FenvaLin.Player.Core.Data.Entities;

public class DeviceConfig
{
    /// <summary>
    /// Every new instance gets the same Id, "config".
    /// </summary>
    public string Id { get; set; } = "config";
    public string DeviceId { get; set; } = string.Empty;
    public string? DeviceFingerprint { get; set; }
    public Guid? PlayerId { get; set; }
    public string PairingStatus { get; set; } = "Unpaired";
    /// <summary>
    /// Both must hold, so a status that PairingStatuses.IsPaired accepts still reads as unpaired
    /// while PlayerId is null.
    /// </summary>
    public bool IsPaired => PairingStatuses.IsPaired(PairingStatus) && PlayerId.HasValue;
    public Guid? OrganizationId { get; set; }
    public Guid? TenantId { get; set; }
    public Guid? LocationId { get; set; }
    public string? JwtToken { get; set; }
    public DateTime? JwtExpiresAt { get; set; }
    public string GatewayUrl { get; set; } = string.Empty;
    public string? MqttHost { get; set; }
    public int? MqttPort { get; set; }
    /// <summary>
    /// Stored as text, not a list, so callers parse the JSON themselves; null and an empty array
    /// are distinct values.
    /// </summary>
    public string? ZoneIds { get; set; } // JSON array of zone GUIDs
    public string? CachedWorkingHoursJson { get; set; }
    public int AdhanPauseBefore { get; set; } = 5; // minutes
    public int AdhanResumeAfter { get; set; } = 5; // minutes
    public bool AdhanEnabled { get; set; } = false;

    public int? AnnouncementDuckSeconds { get; set; }
    public int? AnnouncementHoldSeconds { get; set; }
    public int? AnnouncementRestoreSeconds { get; set; }
    public string OsName { get; set; } = string.Empty;
    public string? OsVersion { get; set; }
    public string? AppVersion { get; set; }
    public string? HardwareInfo { get; set; } // JSON
    public string? SerialNumber { get; set; }
    public DateTime? PairedAt { get; set; }
    public DateTime CreatedAt { get; set; } = DateTime.UtcNow;

    /// <summary>
    /// Clears pairing AND any auth token. A player must never be
    /// "unpaired with a live JWT".
    /// </summary>
    public void ClearPairing()
    {
        PairingStatus = "Unpaired";
        // Nulling PlayerId alone makes IsPaired false, whatever the status string says.
        PlayerId = null;
        OrganizationId = null;
        TenantId = null;
        LocationId = null;
        ZoneIds = null;
        PairedAt = null;
        ClearToken();
    }

    /// <summary>
    /// Clears only the auth token - keeps pairing.
    /// </summary>
    public void ClearToken()
    {
        // The expiry is cleared together with the token, so no expiry is left behind without a
        // token.
        JwtToken = null;
        JwtExpiresAt = null;
    }
}
