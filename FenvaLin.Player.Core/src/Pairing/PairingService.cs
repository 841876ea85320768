/*
 * Registers this device with the backend through the "PlayerApi" HTTP client to obtain a pairing
 * code, and polls the backend until that code has been claimed. Registration stores the returned
 * player id and the client's base address in the tracked local config. The status check needs that
 * stored player id; it sends the player id and the device id to the status endpoint. A "paired"
 * answer marks the config paired, saves it and raises PairingCompleted. Both calls catch every
 * failure, log it and return null, and both handle a DEVICE_IDENTITY_CLONED refusal by replacing
 * the device identity.
 */
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Pairing;

public class PairingService : IPairingService
{
    /// <summary>
    /// Case-insensitive matching lets responses with differently cased keys still bind. The
    /// explicit JsonPropertyName attributes on the DTOs take precedence over the camel-case policy.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    private readonly PlayerDbContext _db;
    private readonly IDeviceIdentity _device;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly PlayerConfig _config;
    private readonly ILogger<PairingService> _logger;
    /// <summary>
    /// Stamps when the registration response arrived, so the code's expiry is measured on this
    /// device's clock.
    /// </summary>
    private readonly TimeProvider _clock;

    /// <summary>Raised when the backend reports this device as paired.</summary>
    public event EventHandler<PairingCompletedEventArgs>? PairingCompleted;

    /// <param name="device">Stable device identity (<see cref="IDeviceIdentity.GetDeviceIdAsync"/>).</param>
    /// <param name="clock">Optional; production uses the system clock, tests inject a fake one.</param>
    public PairingService(
        PlayerDbContext db,
        IDeviceIdentity device,
        IHttpClientFactory httpClientFactory,
        IOptions<PlayerConfig> config,
        ILogger<PairingService> logger,
        TimeProvider? clock = null)
    {
        _db = db;
        _device = device;
        _httpClientFactory = httpClientFactory;
        _config = config.Value;
        _logger = logger;
        // Passing no clock falls back to the real system clock.
        _clock = clock ?? TimeProvider.System;
    }

    public async Task<bool> IsPairedAsync()
    {
        var config = await _db.GetConfigAsync();
        // A missing config row counts as unpaired; only a row with IsPaired set to true returns
        // true.
        return config is { IsPaired: true };
    }

    /// <summary>
    /// The public entry point allows one retry under a new identity.
    /// </summary>
    public Task<PairingInfo?> RegisterDeviceAsync(CancellationToken ct = default)
        => RegisterAsync(retryAsNewIdentity: true, ct);

    /// <summary>
    /// The nested call passes false, so a second clone refusal returns null instead of recursing
    /// again. At most two register requests are sent per public call.
    /// </summary>
    private async Task<PairingInfo?> RegisterAsync(bool retryAsNewIdentity, CancellationToken ct)
    {
        try
        {
            // The id is read on each call, so the retry after a reset sends whatever id the device
            // identity reports at that point.
            var deviceId = await _device.GetDeviceIdAsync();
            var client = _httpClientFactory.CreateClient("PlayerApi");

            var request = new
            {
                deviceId,
                osName = _device.GetOsName(),
                osVersion = _device.GetOsVersion(),
                appVersion = _config.AppVersion,
                hardwareInfo = _device.GetHardwareInfo()
            };

            _logger.LogInformation("Registering device {DeviceId} with backend...", deviceId);
            var response = await client.PostAsJsonAsync("/api/players/register", request, ct);

            if (!response.IsSuccessStatusCode)
            {
                // A DEVICE_IDENTITY_CLONED refusal means this identity is bound to another
                // device: a fresh identity is the only way on.
                var error = await response.Content.ReadAsStringAsync(ct);
                if (DeviceRejection.IsCloned(response.StatusCode, error))
                {
                    // A null result is logged as "(already replaced)"; the retry still runs.
                    var fresh = await _device.ResetClonedIdentityAsync(deviceId, ct);
                    _logger.LogWarning(
                        DeviceRejection.ClonedEvent,
                        "Registration refused (409 {Code}): identity {DeviceId} belongs to another device - new identity {NewDeviceId}",
                        "DEVICE_IDENTITY_CLONED", deviceId, fresh ?? "(already replaced)");

                    // Trace: the first call is refused as cloned, resets the identity and calls
                    // itself with false. If that call is also refused as cloned, it resets again
                    // and returns null.
                    return retryAsNewIdentity ? await RegisterAsync(retryAsNewIdentity: false, ct) : null;
                }

                _logger.LogError("Registration failed: {Status} {Body}", response.StatusCode, error);
                return null;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            // The arrival time is read before parsing, so parsing time does not shorten the code's
            // lifetime.
            var receivedAt = _clock.GetUtcNow().UtcDateTime;
            var wrapper = JsonSerializer.Deserialize<ApiResponse<RegisterResponseDto>>(json, JsonOpts);

            // A body of literal null or one without "data" ends here. Malformed JSON makes the
            // deserializer throw, which the catch below turns into null.
            if (wrapper?.Data == null)
            {
                _logger.LogError("Registration response parsing failed: {Body}", json);
                return null;
            }

            var data = wrapper.Data;
            // Example: with receivedAt at 12:00:00 and ExpiresInSeconds = 300, the expiry is
            // 12:05:00. With no count, the server's ExpiresAt is used unchanged.
            var expiresAt = ExpiryOnDeviceClock(data, receivedAt);

            // Persist pairing state
            var config = await _db.GetConfigAsync(ct, track: true);
            // With no config row nothing is stored, yet the pairing code is still returned to the
            // caller.
            if (config is not null)
            {
                config.PlayerId = data.PlayerId;
                // A client without a BaseAddress throws here, and that exception is caught below.
                config.GatewayUrl = client.BaseAddress!.ToString();
                // PairingStatus stays "Unpaired"
            }
            await _db.SaveChangesAsync(ct);

            _logger.LogInformation(
                "Registered. PlayerId={PlayerId}, Code={Code}, Expires={ExpiresAt:O} (device clock; server said {ServerExpiresAt:O}, {ExpiresInSeconds}s left)",
                data.PlayerId, data.Code, expiresAt, data.ExpiresAt, data.ExpiresInSeconds);

            return new PairingInfo(data.PlayerId, data.Code, expiresAt);
        }
        catch (Exception ex)
        {
            // This also catches cancellation, so a cancelled registration returns null rather than
            // throwing.
            _logger.LogError(ex, "Device registration failed");
            return null;
        }
    }

    /// <summary>
    /// How long the fresh code really lasts on this device's clock.
    ///
    /// <para>
    /// <c>ExpiresInSeconds</c> is a relative count and wins over the server's absolute
    /// <c>ExpiresAt</c>, which is only used when the count is missing.
    /// </para>
    /// </summary>
    private static DateTime ExpiryOnDeviceClock(RegisterResponseDto data, DateTime receivedAt)
        => data.ExpiresInSeconds is { } seconds
            ? receivedAt + TimeSpan.FromSeconds(seconds)
            : data.ExpiresAt;

    /// <summary>
    /// Returns null when nothing is registered, when the request fails or is refused, when the body
    /// has no data, or when an exception occurs. Otherwise it returns the backend's status.
    /// </summary>
    public async Task<PairingStatusResult?> CheckPairingStatusAsync(CancellationToken ct = default)
    {
        try
        {
            var config = await _db.GetConfigAsync(ct, track: true);
            // This one test covers both a missing config row and a device that never completed
            // registration.
            if (config?.PlayerId is null)
                return null;

            var deviceId = await _device.GetDeviceIdAsync();
            var client = _httpClientFactory.CreateClient("PlayerApi");

            using var request = new HttpRequestMessage(
                HttpMethod.Get,
                $"/api/players/{config.PlayerId}/pairing-status");
            // Sends the current device id so the backend can compare it with the identity bound to
            // this player.
            request.Headers.Add("X-Device-Id", deviceId);

            var response = await client.SendAsync(request, ct);
            if (!response.IsSuccessStatusCode)
            {
                // A DEVICE_IDENTITY_CLONED refusal means this device's identity is bound to
                // another device's record: replace it so the next registration starts fresh.
                var body = await response.Content.ReadAsStringAsync(ct);
                if (DeviceRejection.IsCloned(response.StatusCode, body))
                {
                    var fresh = await _device.ResetClonedIdentityAsync(deviceId, ct);
                    _logger.LogWarning(
                        DeviceRejection.ClonedEvent,
                        "Pairing status refused (409 {Code}): identity {DeviceId} belongs to another device - new identity {NewDeviceId}",
                        "DEVICE_IDENTITY_CLONED", deviceId, fresh ?? "(already replaced)");
                    // Unlike registration, there is no retry here: the caller gets null after the
                    // identity reset.
                    return null;
                }

                _logger.LogWarning("Pairing status check failed: {Status}", response.StatusCode);
                return null;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            var wrapper = JsonSerializer.Deserialize<ApiResponse<PairingStatusDto>>(json, JsonOpts);

            if (wrapper?.Data is null)
                return null;

            var data = wrapper.Data;
            var result = new PairingStatusResult(data.PairingStatus);

            // Every poll that sees "paired" re-stamps PairedAt, saves and raises the event again,
            // so callers that want it once must stop polling.
            if (result.IsPaired)
            {
                config.PairingStatus = PairingStatuses.Paired;
                config.PairedAt = DateTime.UtcNow;
                await _db.SaveChangesAsync(ct);
                _logger.LogInformation("Device paired! PlayerId={PlayerId}", config.PlayerId);

                // The Value access is safe because the null check above returned early for a
                // missing PlayerId. The event fires only after the save has completed.
                PairingCompleted?.Invoke(this, new PairingCompletedEventArgs { PlayerId = config.PlayerId.Value });
            }

            return result;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Pairing status check failed");
            return null;
        }
    }

    // ── Response DTOs (ApiResponse envelope) ──

    internal class ApiResponse<T>
    {
        /// <summary>
        /// Every endpoint wraps its payload in this envelope. Error is left untyped and is not read
        /// by this service.
        /// </summary>
        [JsonPropertyName("data")]
        public T? Data { get; set; }

        [JsonPropertyName("error")]
        public object? Error { get; set; }
    }

    private class RegisterResponseDto
    {
        /// <summary>
        /// An id missing from the body binds as Guid.Empty.
        /// </summary>
        [JsonPropertyName("playerId")]
        public Guid PlayerId { get; set; }

        [JsonPropertyName("code")]
        public string Code { get; set; } = "";

        /// <summary>
        /// If the field is absent this stays DateTime.MinValue. It matters only when
        /// ExpiresInSeconds is also absent.
        /// </summary>
        [JsonPropertyName("expiresAt")]
        public DateTime ExpiresAt { get; set; }

        /// <summary>
        /// Nullable so that a missing count can be told apart from zero.
        /// </summary>
        [JsonPropertyName("expiresInSeconds")]
        public int? ExpiresInSeconds { get; set; }
    }

    private class PairingStatusDto
    {
        /// <summary>
        /// A body without "pairingStatus" reads as unpaired.
        /// </summary>
        [JsonPropertyName("pairingStatus")]
        public string PairingStatus { get; set; } = PairingStatuses.Unpaired;
    }
}
