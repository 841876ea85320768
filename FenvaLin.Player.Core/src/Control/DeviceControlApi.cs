/*
 * Wraps the player's control endpoints on the server as typed calls that never throw for HTTP or
 * transport failures; each call reports a ControlCallOutcome plus optional data and error code.
 * Every public call except GetZoneStatesAsync goes through CallAsync, which loads the stored
 * player id and bearer token in a fresh DI scope, builds the URL from them, sends JSON and unwraps
 * a `data` envelope. Failures are sorted into refused, forbidden, conflict or unavailable, and a
 * device-identity rejection from DeviceRejection takes precedence over the status mapping. Wire
 * DTOs convert responses into the domain types ControlPolicy, TrackChangeAnswer and
 * ServerZoneState.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Mqtt;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

public class DeviceControlApi
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly TimeProvider _clock;
    private readonly ILogger<DeviceControlApi> _logger;

    public DeviceControlApi(
        IServiceScopeFactory scopeFactory,
        IHttpClientFactory httpClientFactory,
        ILogger<DeviceControlApi> logger,
        TimeProvider? clock = null)
    {
        _scopeFactory = scopeFactory;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
        // The clock is read only to stamp deviceTime on zone-state writes, so tests can pass a
        // fake TimeProvider.
        _clock = clock ?? TimeProvider.System;
    }

    public virtual Task<ControlCallResult<ControlPolicy>> GetPolicyAsync(CancellationToken ct = default)
        => PolicyCallAsync(HttpMethod.Get, "policy", null, ct);

    public virtual Task<ControlCallResult<ControlPolicy>> LowerModeAsync(string policyVersion, CancellationToken ct = default)
        => PolicyCallAsync(HttpMethod.Post, "mode", new { mode = "central", policyVersion }, ct);

    public virtual Task<ControlCallResult<ControlPolicy>> SetPinAsync(string? currentPin, string newPin, CancellationToken ct = default)
        => PolicyCallAsync(HttpMethod.Put, "pin", new { currentPin, newPin }, ct);

    public virtual Task<ControlCallResult<ControlPolicy>> RemovePinAsync(string currentPin, CancellationToken ct = default)
        => PolicyCallAsync(HttpMethod.Post, "pin/remove", new { currentPin }, ct);

    public virtual async Task<ControlCallResult<bool>> UnpairAsync(CancellationToken ct = default)
    {
        // The response body is read as an untyped JsonElement because only the outcome matters
        // here. Any non-null `data` makes the call Ok.
        var r = await CallAsync<JsonElement>(HttpMethod.Post, d => $"/api/players/{d.PlayerId}/control/unpair", null, ct);
        return new ControlCallResult<bool>(r.Outcome, r.IsOk, r.ErrorCode);
    }

    public virtual async Task<ControlCallResult<bool>> ReportAppliedVersionAsync(string version, CancellationToken ct = default)
    {
        var r = await CallAsync<JsonElement>(HttpMethod.Put, d => $"/api/players/{d.PlayerId}/control/applied-version", new { version }, ct);
        return new ControlCallResult<bool>(r.Outcome, r.IsOk, r.ErrorCode);
    }

    public virtual async Task<ControlCallResult<TrackChangeAnswer>> ReportTrackChangesAsync(
        IReadOnlyList<PendingTrackChange> changes, CancellationToken ct = default)
    {
        var body = new
        {
            records = changes
                .Select(c => new { id = c.Id, zoneId = c.ZoneId, action = c.Action, fromTrackId = c.FromTrackId, toTrackId = c.ToTrackId, occurredAt = c.OccurredAt })
        };

        var r = await CallAsync<TrackChangeAnswerDto>(
            HttpMethod.Post, d => $"/api/players/{d.PlayerId}/control/track-changes", body, ct);

        // Outcome and error code pass through unchanged. Data is null whenever CallAsync produced
        // no payload.
        return new ControlCallResult<TrackChangeAnswer>(r.Outcome, r.Data?.ToAnswer(), r.ErrorCode);
    }

    public virtual async Task<ControlCallResult<ServerZoneState>> WriteZoneStateAsync(
        PendingZoneWrite write, CancellationToken ct = default)
    {
        // deviceTime is the device's current clock, sent with each write beside the per-field
        // changedAt stamps.
        var now = _clock.GetUtcNow();
        var body = new
        {
            deviceTime = now,
            paused = write.Paused is { } p ? new { value = p.Value, changedAt = p.ChangedAt } : null,
            volume = write.Volume is { } v ? new { value = v.Value, changedAt = v.ChangedAt } : null,
            muted = write.Muted is { } m ? new { value = m.Value, changedAt = m.ChangedAt } : null,
            announcementsMuted = write.AnnouncementsMuted is { } a ? new { value = a.Value, changedAt = a.ChangedAt } : null,
        };

        var r = await CallAsync<ZoneStateResponseDto>(
            HttpMethod.Put, _ => $"/api/zones/{write.ZoneId}/state/device", body, ct);

        return new ControlCallResult<ServerZoneState>(r.Outcome, r.Data?.State?.ToServer(), r.ErrorCode);
    }

    /// <summary>
    /// Reads the zone states of the device's location. Unavailable while the
    /// device has no location or the zones cannot be fetched.
    /// </summary>
    public virtual async Task<ControlCallResult<IReadOnlyDictionary<Guid, ServerZoneState>>> GetZoneStatesAsync(
        CancellationToken ct = default)
    {
        var device = await ReadDeviceAsync(ct);
        // A missing or Guid.Empty location means there are no zones to ask for, so the call
        // reports Unavailable without touching the network.
        if (device?.LocationId is not { } locationId || locationId == Guid.Empty)
        {
            return new ControlCallResult<IReadOnlyDictionary<Guid, ServerZoneState>>(
                ControlCallOutcome.Unavailable, null, null);
        }

        // This bypasses CallAsync, so none of its status mapping or logging applies here. A null
        // result from the fetch is the only failure signal.
        var zones = await PlayerAuthService.FetchLocationZonesAsync(
            _httpClientFactory, locationId, device.Token, _logger, ct);

        return zones is null
            ? new ControlCallResult<IReadOnlyDictionary<Guid, ServerZoneState>>(
                ControlCallOutcome.Unavailable, null, null)
            : new ControlCallResult<IReadOnlyDictionary<Guid, ServerZoneState>>(
                ControlCallOutcome.Ok, StatesOf(zones), null);
    }

    /// <summary>The stamped states the stored zones carry; zones without any are skipped.</summary>
    internal static IReadOnlyDictionary<Guid, ServerZoneState> StatesOf(
        IEnumerable<PlayerAuthService.ZoneDto> zones)
        => zones.Where(z => z.State is not null)
                .ToDictionary(z => z.Id, z => z.State!.ToServer());

    private async Task<ControlCallResult<ControlPolicy>> PolicyCallAsync(
        HttpMethod method, string path, object? body, CancellationToken ct)
    {
        var r = await CallAsync<PolicyDto>(method, d => $"/api/players/{d.PlayerId}/control/{path}", body, ct);
        // CallAsync can return Ok with a PolicyDto whose mode is missing. ToPolicy then yields
        // null while the outcome stays Ok.
        return new ControlCallResult<ControlPolicy>(r.Outcome, r.Data?.ToPolicy(), r.ErrorCode);
    }

    private sealed record Device(Guid PlayerId, string Token, Guid? LocationId);

    private async Task<Device?> ReadDeviceAsync(CancellationToken ct)
    {
        // PlayerDbContext is resolved from a scope created per call, and the scope is disposed
        // when the method returns.
        using var scope = _scopeFactory.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        var cfg = await db.GetConfigAsync(ct);
        // Both a player id and a non-empty JWT are required. With either one missing there is no
        // device and every call becomes Unavailable.
        return cfg?.PlayerId is { } playerId && !string.IsNullOrEmpty(cfg.JwtToken)
            ? new Device(playerId, cfg.JwtToken, cfg.LocationId)
            : null;
    }

    /// <summary>
    /// Reads match property names case-insensitively, and writes use camelCase with null properties
    /// left out. The options are shared by request bodies and response envelopes.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull
    };

    /// <summary>
    /// path is a function of the device so each caller can put the stored player id into its URL
    /// after the device has been read.
    /// </summary>
    private async Task<ControlCallResult<T>> CallAsync<T>(
        HttpMethod method, Func<Device, string> path, object? body, CancellationToken ct)
    {
        var device = await ReadDeviceAsync(ct);
        if (device is null)
        {
            return new ControlCallResult<T>(ControlCallOutcome.Unavailable, default, null);
        }

        var url = path(device);

        try
        {
            var client = _httpClientFactory.CreateClient("PlayerApi");
            using var request = new HttpRequestMessage(method, url);
            request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", device.Token);
            if (body is not null)
            {
                request.Content = JsonContent.Create(body, options: JsonOpts);
            }

            using var response = await client.SendAsync(request, ct);
            // The body is read before the status is checked, because the success and error
            // branches both parse it.
            var payload = await response.Content.ReadAsStringAsync(ct);

            if (response.IsSuccessStatusCode)
            {
                var envelope = JsonSerializer.Deserialize<Envelope<T>>(payload, JsonOpts);
                var data = envelope is null ? default : envelope.Data;
                // A 2xx response whose envelope lacks `data`, or whose body is JSON null, counts
                // as Unavailable rather than Ok.
                return data is not null
                    ? new ControlCallResult<T>(ControlCallOutcome.Ok, data, null)
                    : new ControlCallResult<T>(ControlCallOutcome.Unavailable, default, null);
            }

            var errorCode = ErrorCodeOf(payload);
            // The rejection check comes before the status switch. A response it recognises is
            // Refused no matter which status code it carries.
            var rejected = DeviceRejection.Read(response.StatusCode, payload);
            if (rejected is not null)
            {
                // The server refused the device identity itself; resending it reaches no one.
                _logger.LogWarning(DeviceRejection.RejectedEvent,
                    "Control call {Method} {Url}: {Status} {Code} - this device is not this player, not retried",
                    method, url, (int)response.StatusCode, rejected);
                return new ControlCallResult<T>(ControlCallOutcome.Refused, default, rejected);
            }
            // 400 and 404 are refusals, 403 is forbidden and 409 is a conflict; every other
            // status, 5xx included, is treated as temporarily unavailable.
            var outcome = response.StatusCode switch
            {
                HttpStatusCode.BadRequest or HttpStatusCode.NotFound => ControlCallOutcome.Refused,
                HttpStatusCode.Forbidden => ControlCallOutcome.Forbidden,
                HttpStatusCode.Conflict => ControlCallOutcome.Conflict,
                _ => ControlCallOutcome.Unavailable
            };

            _logger.LogWarning("Control call {Method} {Url}: {Status} {Code} -> {Outcome}",
                method, url, (int)response.StatusCode, errorCode ?? "(no code)", outcome);
            return new ControlCallResult<T>(outcome, default, errorCode);
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            _logger.LogInformation("Control call {Method} {Url} not delivered: {Message}", method, url, ex.Message);
            return new ControlCallResult<T>(ControlCallOutcome.Unavailable, default, null);
        }
    }

    /// <summary>
    /// Pulls error.code from an error body. For example, {"error":{"code":"x"}} gives "x", while a
    /// non-object error, a non-string code or a non-JSON body gives null.
    /// </summary>
    private static string? ErrorCodeOf(string body)
    {
        try
        {
            using var doc = JsonDocument.Parse(body);
            return doc.RootElement.TryGetProperty("error", out var err)
                && err.ValueKind == JsonValueKind.Object
                && err.TryGetProperty("code", out var code)
                && code.ValueKind == JsonValueKind.String
                    ? code.GetString()
                    : null;
        }
        catch (JsonException)
        {
            // An empty or non-JSON body, such as an HTML error page from a proxy, lands here and
            // yields no code.
            return null;
        }
    }

    // Wire shapes

    private sealed class Envelope<T>
    {
        [JsonPropertyName("data")]
        public T? Data { get; set; }
    }

    internal sealed class PolicyDto
    {
        [JsonPropertyName("mode")]
        public string? Mode { get; set; }

        [JsonPropertyName("announcementMuteVisible")]
        public bool AnnouncementMuteVisible { get; set; }

        [JsonPropertyName("pinHash")]
        public string? PinHash { get; set; }

        [JsonPropertyName("version")]
        public string? Version { get; set; }

        public ControlPolicy? ToPolicy()
            => Mode is null ? null : new ControlPolicy(Mode, AnnouncementMuteVisible, PinHash, Version);
    }

    private sealed class TrackChangeAnswerDto
    {
        [JsonPropertyName("accepted")]
        public List<Guid>? Accepted { get; set; }

        [JsonPropertyName("rejected")]
        public List<RejectionDto>? Rejected { get; set; }

        public TrackChangeAnswer ToAnswer()
            => new(Accepted ?? new List<Guid>(),
                   Rejected?.Select(r => r.Id).ToList() ?? new List<Guid>());
    }

    private sealed class RejectionDto
    {
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonPropertyName("code")]
        public string? Code { get; set; }
    }

    private sealed class ZoneStateResponseDto
    {
        [JsonPropertyName("zoneId")]
        public Guid ZoneId { get; set; }

        [JsonPropertyName("state")]
        public global::FenvaLin.Player.Core.Control.ZoneStateDto? State { get; set; }
    }
}
