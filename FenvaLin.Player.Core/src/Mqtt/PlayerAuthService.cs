/*
 * Obtains MQTT connection details at startup. It posts the device id to the player API, stores the
 * returned JWT, broker settings and location zones in the local DB, and falls back to the cached
 * JWT when the backend gives no usable answer. AuthenticateAsync snapshots the pairing fields
 * first, then calls TryAuthenticateFromBackendAsync. IsSamePairingAsync re-reads the config before
 * any write or cache use, so a pairing wipe or replacement made during the network awaits wins.
 * Zone replacement and config update commit in one transaction, and only afterwards are the
 * optional clock, name and zone-state stores updated.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Scheduling;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Authenticates with the CMS API at startup to obtain MQTT credentials and playback state.
/// Falls back to the cached JWT from the local DB if the backend is unreachable.
/// </summary>
public class PlayerAuthService
{
    /// <summary>
    /// Shared with FetchLocationZonesAsync; the explicit JsonPropertyName attributes on the DTOs
    /// below take precedence over the camel-case policy.
    /// </summary>
    internal static readonly JsonSerializerOptions JsonOpts = new()
    {
        PropertyNameCaseInsensitive = true,
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    private readonly PlayerDbContext _db;
    private readonly IDeviceIdentity _device;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<PlayerAuthService> _logger;
    /// <summary>
    /// These three are optional; when null, the matching post-authentication update is skipped.
    /// </summary>
    private readonly LocationClock? _locationClock;
    private readonly ZoneStateStore? _zoneStates;
    private readonly DeviceNames? _names;

    public PlayerAuthService(
        PlayerDbContext db,
        IDeviceIdentity device,
        IHttpClientFactory httpClientFactory,
        ILogger<PlayerAuthService> logger,
        LocationClock? locationClock = null,
        ZoneStateStore? zoneStates = null,
        DeviceNames? names = null)
    {
        _db = db;
        _device = device;
        _httpClientFactory = httpClientFactory;
        _logger = logger;
        _locationClock = locationClock;
        _zoneStates = zoneStates;
        _names = names;
    }

    public async Task<MqttConnectionInfo?> AuthenticateAsync(CancellationToken ct = default)
    {
        var cfg = await _db.GetConfigAsync(ct, true);
        // The authenticate route is built from PlayerId, so without it neither the backend nor the
        // cache can be used.
        if (cfg?.PlayerId == null)
        {
            _logger.LogError("Cannot authenticate: no PlayerId in local DB");
            return null;
        }

        // Taken before any await so that later comparisons can detect a pairing change made
        // meanwhile.
        var pairingAtStart = PairingOf(cfg);

        var (fromBackend, cloneDetected) =
            await TryAuthenticateFromBackendAsync(cfg, pairingAtStart, ct);

        // A /clone 403 is an answer too - re-reading the pairing would only
        // erase it.
        if (cloneDetected)
            return null;

        // A non-null result has already been committed to the DB inside the backend path.
        if (fromBackend != null)
            return fromBackend;

        // Backend unreachable (or answered without JWT data): reload before
        // using any cache so a concurrent pairing wipe/replacement is respected.
        if (!await IsSamePairingAsync(cfg, pairingAtStart, ct))
            return null;

        // Reached only when the backend gave no result and the pairing still matches the snapshot.
        return TryUseCachedJwt(cfg);
    }

    /// <summary>
    /// As a record struct it has value equality, so == compares all four fields at once.
    /// </summary>
    private readonly record struct Pairing(
        string DeviceId,
        Guid? PlayerId,
        string PairingStatus,
        DateTime? PairedAt);

    private static Pairing PairingOf(DeviceConfig cfg)
        => new(cfg.DeviceId, cfg.PlayerId, cfg.PairingStatus, cfg.PairedAt);

    private async Task<bool> IsSamePairingAsync(
        DeviceConfig cfg, Pairing pairing, CancellationToken ct)
    {
        // A wipe detaches the tracked instance - reload to see the committed state.
        var entry = _db.Entry(cfg);
        // Reloading overwrites cfg's properties with the stored row and discards unsaved edits; if
        // the row was deleted, EF Core sets the entry to Detached.
        await entry.ReloadAsync(ct);
        if (entry.State != Microsoft.EntityFrameworkCore.EntityState.Detached
            && PairingOf(cfg) == pairing)
            return true;

        _logger.LogWarning(
            "Device pairing changed while authenticating (player {PlayerId}) - discarding the answer",
            pairing.PlayerId);
        return false;
    }

    /// <summary>
    /// CloneDetected is also reported as true when the pairing changed inside the transaction, so
    /// AuthenticateAsync returns null without trying the cache.
    /// </summary>
    private async Task<(MqttConnectionInfo? Info, bool CloneDetected)>
        TryAuthenticateFromBackendAsync(
            DeviceConfig cfg, Pairing pairing, CancellationToken ct)
    {
        try
        {
            // The URLs below are relative, so they resolve against whatever base address this
            // named client carries.
            var httpClient = _httpClientFactory.CreateClient("PlayerApi");
            var deviceId = await _device.GetDeviceIdAsync();
            // PostAsJsonAsync uses web defaults, so the body is sent as {"deviceId": ...}.
            var response = await httpClient.PostAsJsonAsync(
                $"/api/players/{cfg.PlayerId}/authenticate",
                new { deviceId },
                ct);

            if (!response.IsSuccessStatusCode)
            {
                // /clone answers 403; its body tells clone detection apart from
                // an authentication refusal (also logs the payload).
                var body = await response.Content.ReadAsStringAsync(ct);
                DeviceRejection.LogUnsuccessful(_logger, "Authentication", response.StatusCode, body);
                // Any non-success status ends the backend path here with no DB writes.
                return (null, DeviceRejection.IsCloned(response.StatusCode, body));
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            // A malformed body throws here; the outer catch turns that into the same result as an
            // unreachable backend, which leads to the cache fallback.
            var parsed = JsonSerializer.Deserialize<ApiResponse<AuthResponseDto>>(json, JsonOpts);

            if (parsed?.Data == null)
            {
                _logger.LogError("Authentication response parsing failed");
                return (null, false);
            }

            var data = parsed.Data;

            // Fetch location zone IDs - the JWT may not contain all zones
            var allZoneIds = data.ZoneIds;
            List<ZoneDto>? fetchedZones = null;
            // LocationId is Guid.Empty when the response omits it; the zone fetch is then skipped
            // and the JWT's ZoneIds are kept.
            if (data.LocationId != Guid.Empty)
            {
                // Uses the token just issued, not the cached one.
                var fetched = await FetchLocationZonesAsync(_httpClientFactory, data.LocationId, data.Token, _logger, ct);
                // A failed or empty fetch keeps the JWT's zone list and leaves CachedZones
                // untouched.
                if (fetched != null && fetched.Count > 0)
                {
                    allZoneIds = fetched.Select(z => z.Id).ToList();
                    fetchedZones = fetched;
                    _logger.LogInformation("Fetched {Count} zones for location {LocationId}",
                        allZoneIds.Count, data.LocationId);
                }
            }

            // Atomically replace the cached zone list with the fetched one.
            // Transactional so that a crash between the wipe and the insert
            // cannot leave the player with an empty zone list.
            await using var tx = await _db.Database.BeginTransactionAsync(ct);

            // Final TOCTOU gate INSIDE the transaction: the awaits above are
            // outside the transaction, so a wipe between the earlier check and
            // this block is caught here. Dropping the transaction writes
            // nothing and lets the caller discard the stale answer.
            if (!await IsSamePairingAsync(cfg, pairing, ct))
                return (null, true);

            // The CachedZones table is rewritten only when the fetch produced zones; every new row
            // gets the same UpdatedAt.
            if (fetchedZones != null)
            {
                // All existing rows are loaded and removed, so zones no longer at the location
                // disappear from the cache.
                var stale = await _db.CachedZones.ToListAsync(ct);
                _db.CachedZones.RemoveRange(stale);
                _db.CachedZones.AddRange(fetchedZones.Select(z => new CachedZone
                {
                    Id = z.Id,
                    Name = z.Name,
                    Volume = z.Volume,
                    IsActive = z.IsActive,
                    AudioDevice = z.AudioDevice,
                    AudioOutput = z.AudioOutput,
                    AgcPreset = z.AgcPreset,
                    FadeDuration = z.FadeDuration,
                    UpdatedAt = DateTime.UtcNow
                }));
            }

            // These assignments and the zone rows are saved together and committed by the
            // transaction below.
            cfg.JwtToken = data.Token;
            cfg.JwtExpiresAt = data.ExpiresAt;
            cfg.MqttHost = data.MqttHost;
            cfg.MqttPort = data.MqttPort;
            // Guid.Empty means the field was absent, so the previous organization and location are
            // kept.
            cfg.OrganizationId = data.OrganizationId != Guid.Empty ? data.OrganizationId : cfg.OrganizationId;
            cfg.LocationId = data.LocationId != Guid.Empty ? data.LocationId : cfg.LocationId;
            // Stored comma-joined, e.g. two zones give "id1,id2" and none gives null;
            // TryUseCachedJwt splits this back.
            cfg.ZoneIds = allZoneIds.Count > 0 ? string.Join(",", allZoneIds) : null;
            await _db.SaveChangesAsync(ct);

            // Commit before any in-memory application so a rollback cannot
            // leave the clock/states newer than the DB.
            await tx.CommitAsync(ct);

            // Apply only after the commit so the in-memory clock never runs
            // ahead of a rollback.
            _locationClock?.Apply(data.TimeZone, "authenticate");
            // Runs after the commit for the same reason as the clock update above.
            _names?.Apply(data.DeviceName, data.OrganizationName, data.LocationName);

            // Seed the authoritative zone state alongside the CachedZone snapshot.
            if (fetchedZones != null && _zoneStates != null)
                foreach (var (id, state) in DeviceControlApi.StatesOf(fetchedZones))
                    _zoneStates.ApplyServer(id, state);

            _logger.LogInformation(
                "Authenticated. JWT expires {ExpiresAt}, MQTT={Host}:{Port} (TLS: {Tls}), Zones={ZoneCount}",
                data.ExpiresAt, data.MqttHost, data.MqttPort, data.MqttTls, allZoneIds.Count);

            // PlayerId is non-null here because AuthenticateAsync checked it and the pairing
            // re-check confirmed it is unchanged.
            return (new MqttConnectionInfo(
                PlayerId: cfg.PlayerId!.Value,
                Jwt: data.Token,
                MqttHost: data.MqttHost,
                MqttPort: data.MqttPort,
                OrganizationId: data.OrganizationId,
                ZoneIds: allZoneIds,
                ExpiresAtUtc: data.ExpiresAt,
                MqttTls: data.MqttTls), false);
        }
        catch (Exception ex)
        {
            // Every exception ends here, including parse failures, DB errors and cancellation; the
            // caller then re-checks the pairing and may use the cache.
            _logger.LogWarning("Backend unreachable: {Message}", ex.Message);
            return (null, false);
        }
    }

    /// <summary>
    /// Returns null on a refused request or a handled failure; a successful call can still yield
    /// null or an empty list when the body carries no data.
    /// </summary>
    internal static async Task<List<ZoneDto>?> FetchLocationZonesAsync(
        IHttpClientFactory httpClientFactory,
        Guid locationId,
        string token,
        ILogger logger,
        CancellationToken ct)
    {
        // The exception filter lets a cancellation requested through ct propagate. Other failures,
        // such as an HttpClient timeout that raises a cancellation exception while ct is not
        // cancelled, are logged and return null.
        try
        {
            var httpClient = httpClientFactory.CreateClient("PlayerApi");
            // IHttpClientFactory hands out a new HttpClient per call, so this header applies only
            // to this request's client.
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            var response = await httpClient.GetAsync($"/api/locations/{locationId}/zones", ct);

            if (!response.IsSuccessStatusCode)
            {
                logger.LogWarning("Location zone list refused: {Status}", (int)response.StatusCode);
                return null;
            }

            var json = await response.Content.ReadAsStringAsync(ct);
            return JsonSerializer.Deserialize<ZoneListResponse>(json, JsonOpts)?.Data;
        }
        catch (Exception ex) when (ex is not OperationCanceledException || !ct.IsCancellationRequested)
        {
            logger.LogWarning("Failed to fetch location zones: {Message}", ex.Message);
            return null;
        }
    }

    private MqttConnectionInfo? TryUseCachedJwt(DeviceConfig cfg)
    {
        // All four are needed to build a usable connection: a token, a future expiry, a broker
        // host and an organization id.
        if (string.IsNullOrEmpty(cfg.JwtToken)
            || cfg.JwtExpiresAt <= DateTime.UtcNow
            || cfg.MqttHost == null
            || cfg.OrganizationId == null)
        {
            _logger.LogWarning("No valid cached JWT available - MQTT connection not possible");
            return null;
        }

        var zoneIds = new List<Guid>();
        if (!string.IsNullOrEmpty(cfg.ZoneIds))
        {
            // Entries that do not parse as a Guid are skipped, e.g. "a-guid, junk ,b-guid" yields
            // two zones.
            foreach (var part in cfg.ZoneIds.Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                if (Guid.TryParse(part.Trim(), out var zoneId))
                    zoneIds.Add(zoneId);
            }
        }

        _logger.LogInformation("Using cached JWT (expires {ExpiresAt}, {ZoneCount} zones)",
            cfg.JwtExpiresAt, zoneIds.Count);

        // The cache has no TLS flag, so TLS is always reported as on here; port 1883 applies only
        // when no port was stored.
        return new MqttConnectionInfo(
            PlayerId: cfg.PlayerId!.Value,
            Jwt: cfg.JwtToken,
            MqttHost: cfg.MqttHost,
            MqttPort: cfg.MqttPort ?? 1883,
            OrganizationId: cfg.OrganizationId.Value,
            ZoneIds: zoneIds,
            ExpiresAtUtc: cfg.JwtExpiresAt,
            MqttTls: true);
    }

    /// <summary>
    /// Response envelope; only Data is read in this code.
    /// </summary>
    internal class ApiResponse<T>
    {
        [JsonPropertyName("data")]
        public T? Data { get; set; }

        [JsonPropertyName("error")]
        public object? Error { get; set; }
    }

    /// <summary>
    /// The initializers apply when a field is missing from the JSON: host "localhost", port 1883,
    /// empty Guids and an empty zone list.
    /// </summary>
    private class AuthResponseDto
    {
        [JsonPropertyName("token")]
        public string Token { get; set; } = "";

        [JsonPropertyName("expiresAt")]
        public DateTime ExpiresAt { get; set; }

        [JsonPropertyName("mqttHost")]
        public string MqttHost { get; set; } = "localhost";

        [JsonPropertyName("mqttPort")]
        public int MqttPort { get; set; } = 1883;

        [JsonPropertyName("mqttTls")]
        public bool MqttTls { get; set; }

        [JsonPropertyName("organizationId")]
        public Guid OrganizationId { get; set; }

        [JsonPropertyName("locationId")]
        public Guid LocationId { get; set; }

        [JsonPropertyName("zoneIds")]
        public List<Guid> ZoneIds { get; set; } = new();

        [JsonPropertyName("timeZone")]
        public string? TimeZone { get; set; }

        [JsonPropertyName("deviceName")]
        public string? DeviceName { get; set; }

        [JsonPropertyName("organizationName")]
        public string? OrganizationName { get; set; }

        [JsonPropertyName("locationName")]
        public string? LocationName { get; set; }
    }

    /// <summary>
    /// Envelope of the location zones endpoint.
    /// </summary>
    internal class ZoneListResponse
    {
        [JsonPropertyName("data")]
        public List<ZoneDto>? Data { get; set; }
    }

    /// <summary>
    /// Missing fields fall back to volume 100, active, and a fade duration of 3; these values are
    /// copied into CachedZone rows.
    /// </summary>
    internal class ZoneDto
    {
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("volume")]
        public int Volume { get; set; } = 100;

        [JsonPropertyName("isActive")]
        public bool IsActive { get; set; } = true;

        [JsonPropertyName("audioDevice")]
        public string? AudioDevice { get; set; }

        [JsonPropertyName("audioOutput")]
        public string? AudioOutput { get; set; }

        [JsonPropertyName("agcPreset")]
        public string? AgcPreset { get; set; }

        [JsonPropertyName("fadeDuration")]
        public int FadeDuration { get; set; } = 3;

        [JsonPropertyName("state")]
        public ZoneStateDto? State { get; set; }
    }
}
