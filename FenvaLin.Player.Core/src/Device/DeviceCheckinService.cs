/*
 * Talks to the player API through the named "PlayerApi" HTTP client for three calls: check-in,
 * check-out and a sound-device report. Each call is keyed by the PlayerId read from the local
 * database and sends the device ID from the identity service. Check-in asks reconciliation what it
 * has applied, posts that with device info, and on success hands the backend's answer back to
 * reconciliation in one ApplyAsync call. Failed check-ins are sorted into a cloned identity, a
 * transient failure or an explicit rejection, and the pairing-loss tracker decides when repeated
 * rejections mean the device is unpaired. No method lets an exception escape: each is logged and
 * becomes null or false.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Delivery;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Handles device check-in and check-out with the backend, applies the check-in
/// answer, and reports detected sound devices.
/// </summary>
public class DeviceCheckinService : IDeviceCheckinService
{
    private readonly PlayerDbContext _db;
    private readonly IDeviceIdentity _device;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly PlayerConfig _config;
    private readonly CheckinReconciliation _reconciliation;
    private readonly PairingLossTracker _pairingLoss;
    private readonly ILogger<DeviceCheckinService> _logger;

    /// <summary>
    /// Time limit for CheckoutAsync, applied on top of the caller's token. It is init-only, so it
    /// can only be changed in an object initializer.
    /// </summary>
    internal TimeSpan CheckoutTimeout { get; init; } = DefaultCheckoutTimeout;

    /// <summary>
    /// The short checkout budget (3s): on shutdown the player must not hang on an offline network.
    /// </summary>
    public static readonly TimeSpan DefaultCheckoutTimeout = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Shared by all deserialization here. Case-insensitive matching lets response properties bind
    /// whatever their casing, although the DTOs also pin exact names with JsonPropertyName.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    public DeviceCheckinService(
        PlayerDbContext db,
        IDeviceIdentity device,
        IHttpClientFactory httpClientFactory,
        IOptions<PlayerConfig> config,
        CheckinReconciliation reconciliation,
        PairingLossTracker pairingLoss,
        ILogger<DeviceCheckinService> logger)
    {
        _db = db;
        _device = device;
        _httpClientFactory = httpClientFactory;
        _config = config.Value;
        _reconciliation = reconciliation;
        _pairingLoss = pairingLoss;
        _logger = logger;
    }

    /// <summary>
    /// Check in with the backend and apply its answer.
    /// Sends device info, sync state and applied revisions.
    /// Returns the backend's response with name, pairing status, location and subscription status.
    /// </summary>
    public async Task<CheckinResult?> CheckinAsync(CancellationToken ct = default)
    {
        try
        {
            // Without a PlayerId there is no URL to post to, so check-in returns null, the same
            // result a transient failure gives.
            var cfg = await _db.GetConfigAsync(ct);
            if (cfg?.PlayerId == null)
            {
                _logger.LogWarning("Cannot check in - no PlayerId in local DB");
                return null;
            }

            var deviceId = await _device.GetDeviceIdAsync();

            var client = _httpClientFactory.CreateClient("PlayerApi");

            // Everything reconciliation has applied is reported from here on,
            // so the backend's per-target confirmation sees it.
            var report = await _reconciliation.ReportAsync(ct);
            var appliedRevisions = report.AppliedRevisions;

            // appliedRevisions goes out as null rather than an empty list when reconciliation has
            // applied nothing.
            var payload = new
            {
                deviceId,
                osName = _device.GetOsName(),
                osVersion = _device.GetOsVersion(),
                appVersion = _config.AppVersion,
                hardwareInfo = _device.GetHardwareInfo(),
                deviceTime = report.DeviceTime,
                lastSyncAt = report.LastSyncAt,
                appliedPolicyVersion = report.AppliedPolicyVersion,
                appliedRevisions = appliedRevisions.Count > 0
                    ? appliedRevisions.Select(a => new { kind = a.Kind, scopeId = a.ScopeId, revision = a.Revision }).ToList()
                    : null
            };

            _logger.LogInformation("Checking in with backend (PlayerId={PlayerId})...", cfg.PlayerId);

            var response = await client.PostAsJsonAsync(
                $"/api/players/{cfg.PlayerId}/checkin", payload, ct);

            // The error body is read once and used both to classify the rejection and to be
            // logged.
            if (!response.IsSuccessStatusCode)
            {
                var body = await response.Content.ReadAsStringAsync(ct);

                // A clone rejection is absolute -- only the stolen identity was
                // answered, and the answer cannot be wrong. Explicit rejections also
                // count consecutively as a fallback for an identity the backend no
                // longer knows at all.
                if (DeviceRejection.IsCloned(response.StatusCode, body))
                {
                    // Clears the consecutive-rejection count, which belonged to the identity being
                    // replaced.
                    _pairingLoss.Reset();
                    // ResetClonedIdentityAsync returns null when the stored DeviceId no longer
                    // equals the rejected one, meaning another call already replaced it; the log
                    // then shows "(already replaced)".
                    var replaced = await _device.ResetClonedIdentityAsync(deviceId, ct);
                    _logger.LogWarning(DeviceRejection.ClonedEvent, "Check-in refused (409 {Code}): identity {DeviceId} " +
                                       "belongs to another device - new identity {NewDeviceId}, unpairing locally",
                        "DEVICE_IDENTITY_CLONED", deviceId,
                        replaced ?? "(already replaced)");
                    // The Unpaired result carries no name, location or subscription, and its
                    // check-in time is local UTC now.
                    return new CheckinResult(null, "Unpaired", null, DateTime.UtcNow, null);
                }

                // The rejection travels in the body: no phrase, no pairing.
                var errorCode = DeviceRejection.Read(response.StatusCode, body);
                // A failure that is not a device rejection breaks the streak, so only back-to-back
                // explicit rejections can add up to an unpairing.
                if (errorCode is null)
                {
                    _pairingLoss.Reset();
                    _logger.LogWarning(DeviceRejection.FailedEvent,
                        "Check-in failed: {Status}, not a device rejection - treated as transient " +
                        "(proxy/gateway/outage), pairing kept. Body: {Body}",
                        (int)response.StatusCode, DeviceRejection.Truncate(body, 200));
                    return null;
                }

                // RecordExplicitRejection returns true once the consecutive count reaches
                // PairingLossTracker.Threshold. For example, with a threshold of 3, the first two
                // rejections return null and the third returns Unpaired.
                if (_pairingLoss.RecordExplicitRejection())
                {
                    _logger.LogWarning(DeviceRejection.RejectedEvent, "Check-in rejected by backend repeatedly ({Status} {Code}) - device is no longer paired",
                        (int)response.StatusCode, errorCode);
                    return new CheckinResult(null, "Unpaired", null, DateTime.UtcNow, null);
                }

                _logger.LogWarning(DeviceRejection.RejectedEvent, "Check-in rejected by backend ({Status} {Code}), " +
                                   "{Count}/{Required} in a row - pairing kept until the answer repeats",
                    (int)response.StatusCode, errorCode,
                    _pairingLoss.Consecutive, PairingLossTracker.Threshold);
                // Null leaves the caller's current pairing state untouched until the rejection
                // repeats.
                return null;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            // Malformed JSON throws here and is handled by the catch below. A success whose body
            // has no data returns null and leaves the rejection count as it is.
            var result = JsonSerializer.Deserialize<ApiResponse<CheckinResponseDto>>(json, JsonOpts);

            if (result?.Data == null)
                return null;

            // The streak is cleared only after a usable answer arrives.
            _pairingLoss.Reset();

            var data = result.Data;

            _logger.LogInformation("Check-in successful. Name={Name}, Status={Status}",
                data.Name ?? "(unnamed)", data.PairingStatus);

            // Apply the answer as one unit -- policy and revisions together, validated
            // -- before the daemon's next iteration acts on either.
            await _reconciliation.ApplyAsync(new CheckinAnswer(
                SubscriptionStatus: data.SubscriptionStatus,
                LocationQuotaClosed: data.LocationQuotaClosed,
                UnplayablePlaylistIds: data.UnplayablePlaylistIds,
                SyncRevisions: data.SyncRevisions?.Select(r => new SyncRevisionEntry(r.Kind ?? "", r.ScopeId, r.Revision)).ToList(),
                ControlPolicy: data.ControlPolicy?.ToPolicy()), ct);

            // Missing fields fall back to the DTO defaults: an empty PairingStatus and a default
            // CheckedInAt.
            return new CheckinResult(data.Name, data.PairingStatus, data.LocationId, data.CheckedInAt, data.SubscriptionStatus);
        }
        catch (Exception ex)
        {
            // Network errors, timeouts, cancellation and JSON failures all reset the streak, so
            // time spent offline never counts toward unpairing.
            _pairingLoss.Reset();
            _logger.LogWarning("Check-in failed: {Message} (will continue offline)", ex.Message);
            return null;
        }
    }

    /// <inheritdoc />
    public async Task<bool> CheckoutAsync(CancellationToken ct = default)
    {
        // The linked source cancels when either the caller cancels or CheckoutTimeout elapses (3s
        // by default). Its token covers the database read, the request and the body read.
        using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
        cts.CancelAfter(CheckoutTimeout);

        try
        {
            var cfg = await _db.GetConfigAsync(cts.Token);
            if (cfg?.PlayerId == null)
            {
                _logger.LogDebug("Check-out skipped - no PlayerId in local DB");
                return false;
            }

            var deviceId = await _device.GetDeviceIdAsync();
            var client = _httpClientFactory.CreateClient("PlayerApi");

            var response = await client.PostAsJsonAsync(
                $"/api/players/{cfg.PlayerId}/checkout", new { deviceId }, cts.Token);

            if (!response.IsSuccessStatusCode)
            {
                var body = await response.Content.ReadAsStringAsync(cts.Token);
                // Logging of non-success answers is left to DeviceRejection.LogUnsuccessful; the
                // method itself only reports false.
                DeviceRejection.LogUnsuccessful(_logger, "Check-out", response.StatusCode, body);
                return false;
            }

            _logger.LogInformation("Checked out with backend (PlayerId={PlayerId})", cfg.PlayerId);
            return true;
        }
        catch (Exception ex)
        {
            // Best effort: an offline shutdown is the common case, and the
            // backend's check-in timeout covers the missed goodbye.
            _logger.LogWarning(DeviceRejection.FailedEvent,
                "Check-out not delivered: {Message} - the backend's check-in timeout will mark the player offline",
                ex.Message);
            // Also reached when the timeout fires, because the resulting cancellation exception is
            // caught like any other.
            return false;
        }
    }

    /// <summary>
    /// Report detected sound devices to the backend via REST.
    /// </summary>
    public async Task<bool> ReportSoundDevicesAsync(
        IReadOnlyList<SoundDeviceInfo> devices,
        CancellationToken ct = default)
    {
        try
        {
            var cfg = await _db.GetConfigAsync(ct);
            if (cfg?.PlayerId == null)
            {
                _logger.LogWarning("Cannot report sound devices - no PlayerId in local DB");
                return false;
            }

            var deviceId = await _device.GetDeviceIdAsync();
            var client = _httpClientFactory.CreateClient("PlayerApi");

            // The device projection is lazy and is enumerated while the payload is serialized. An
            // empty list still posts a report with no devices.
            var payload = new
            {
                deviceId,
                devices = devices.Select(d => new
                {
                    deviceIndex = d.DeviceIndex,
                    name = d.Name,
                    driver = d.Driver,
                    speakerCount = d.SpeakerCount,
                    isDefault = d.IsDefault,
                    isEnabled = d.IsEnabled,
                    sampleRate = d.SampleRate
                })
            };

            var response = await client.PostAsJsonAsync(
                $"/api/players/{cfg.PlayerId}/sound-devices", payload, ct);

            if (!response.IsSuccessStatusCode)
            {
                var body = await response.Content.ReadAsStringAsync(ct);
                DeviceRejection.LogUnsuccessful(_logger, "Sound device report", response.StatusCode, body);
                return false;
            }

            _logger.LogInformation("Reported {Count} sound device(s) to backend via REST", devices.Count);
            return true;
        }
        catch (Exception ex)
        {
            // Unlike check-in, a failed report does not touch the pairing-loss tracker.
            _logger.LogWarning("Sound device report failed: {Message}", ex.Message);
            return false;
        }
    }

    // === DTOs ===

    internal class ApiResponse<T>
    {
        /// <summary>
        /// Only the "data" member of the envelope is read; any other members in the response are
        /// ignored.
        /// </summary>
        [JsonPropertyName("data")]
        public T? Data { get; set; }
    }

    /// <summary>
    /// The check-in answer. The nullable fields are forwarded as nulls to reconciliation and to the
    /// result.
    /// </summary>
    private class CheckinResponseDto
    {
        [JsonPropertyName("name")]
        public string? Name { get; set; }
        [JsonPropertyName("pairingStatus")]
        public string PairingStatus { get; set; } = "";
        [JsonPropertyName("locationId")]
        public Guid? LocationId { get; set; }
        [JsonPropertyName("checkedInAt")]
        public DateTime CheckedInAt { get; set; }
        [JsonPropertyName("subscriptionStatus")]
        public string? SubscriptionStatus { get; set; }
        [JsonPropertyName("locationQuotaClosed")]
        public bool? LocationQuotaClosed { get; set; }
        [JsonPropertyName("unplayablePlaylistIds")]
        public Guid[]? UnplayablePlaylistIds { get; set; }
        [JsonPropertyName("controlPolicy")]
        public DeviceControlApi.PolicyDto? ControlPolicy { get; set; }
        [JsonPropertyName("syncRevisions")]
        public List<RevisionDto>? SyncRevisions { get; set; }
    }

    /// <summary>
    /// One revision per kind and scope. A missing kind becomes "" when converted to
    /// SyncRevisionEntry, and a missing scopeId or revision deserializes as Guid.Empty or 0.
    /// </summary>
    private class RevisionDto
    {
        [JsonPropertyName("kind")]
        public string? Kind { get; set; }
        [JsonPropertyName("scopeId")]
        public Guid ScopeId { get; set; }
        [JsonPropertyName("revision")]
        public long Revision { get; set; }
    }
}
