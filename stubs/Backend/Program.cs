// Stand-in for the FenvaLin cloud backend (REST + MQTT broker), which can't be had here: the REST endpoints the player calls, and the admin ones.
using System.Reflection;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using FenvaLin.Backend.Stub;

var builder = WebApplication.CreateBuilder(args);
var cfg = builder.Configuration;
string Opt(string key, string env, string fallback) => cfg[key] ?? Environment.GetEnvironmentVariable(env) ?? fallback;

var projectDir = Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>()
    .FirstOrDefault(a => a.Key == "ProjectDir")?.Value ?? AppContext.BaseDirectory;
var dataPath = Path.GetFullPath(Opt("data", "FENVALIN_BACKEND_DATA",
    File.Exists("backend-data.json") ? "backend-data.json" : Path.Combine(projectDir, "backend-data.json")));
var workDir = Path.GetFullPath(Opt("work-dir", "FENVALIN_BACKEND_WORK_DIR", Path.Combine(Path.GetTempPath(), "fenvalin-backend")));
var mqttPort = int.Parse(Opt("mqtt-port", "FENVALIN_BACKEND_MQTT_PORT", "1883"));
// How long an issued token is good for; the broker refuses it after that.
var tokenLifetime = TimeSpan.Parse(Opt("token-lifetime", "FENVALIN_BACKEND_TOKEN_LIFETIME", "365.00:00:00"), System.Globalization.CultureInfo.InvariantCulture);
if (cfg["urls"] is null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

var store = new Store(dataPath, workDir);
var media = new Media(workDir);
store.Load();
media.Ensure(store.Data);
var broker = new Broker(store, mqttPort);
builder.Services.AddSingleton(store).AddSingleton(media).AddSingleton(broker).AddSingleton<CheckinAnswers>();

var app = builder.Build();
var answers = app.Services.GetRequiredService<CheckinAnswers>();
await broker.StartAsync();
app.Lifetime.ApplicationStopping.Register(() => broker.StopAsync().GetAwaiter().GetResult());
app.Lifetime.ApplicationStarted.Register(() =>
{
    Console.WriteLine($"FenvaLin backend stand-in: HTTP {string.Join(", ", app.Urls)}; MQTT 127.0.0.1:{mqttPort}");
    Console.WriteLine($"  data file: {dataPath}");
    Console.WriteLine($"  work dir:  {workDir} (state.json, media/)");
});
app.Use(async (ctx, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss} {ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString} -> {ctx.Response.StatusCode}");
});

// ── Pairing, identity, presence (no bearer) ──

app.MapPost("/api/players/register", async (HttpRequest req) =>
{
    var b = await Body(req);
    if (Str(b?["deviceId"]) is not { Length: > 0 } deviceId) return Error(400, "DEVICE_ID_REQUIRED");
    PlayerRecord p;
    lock (store.Lock)
    {
        p = store.State.Players.FirstOrDefault(x => x.DeviceId == deviceId) ?? new PlayerRecord { PlayerId = Guid.NewGuid(), DeviceId = deviceId };
        if (!store.State.Players.Contains(p)) store.State.Players.Add(p);
        p.OsName = Str(b?["osName"]);
        p.HardwareInfo = Str(b?["hardwareInfo"]);
        p.Code = NewCode();
        p.CodeExpiresAt = DateTime.UtcNow.AddMinutes(10);
        store.Save();
    }
    store.Keep("register", p.PlayerId, b);
    return Data(new { playerId = p.PlayerId, code = p.Code, expiresAt = p.CodeExpiresAt, expiresInSeconds = 600 });
});

app.MapGet("/api/players/{pid:guid}/pairing-status", (Guid pid) =>
{
    lock (store.Lock)
        return store.Player(pid) is { } p
            ? Data(new { playerId = pid, pairingStatus = p.Paired ? "Paired" : "Unpaired" })
            : Error(404, "PLAYER_NOT_FOUND");
});

app.MapPost("/api/players/{pid:guid}/checkin", async (Guid pid, HttpRequest req) =>
{
    var b = await Body(req);
    store.Keep("checkin", pid, b);
    lock (store.Lock)
    {
        if (store.Player(pid) is not { } p) return Error(404, "PLAYER_NOT_FOUND");
        p.LastCheckinAt = DateTime.UtcNow;
        if (p.Paired && Str(b?["appliedPolicyVersion"]) is { } applied) p.AppliedPolicyVersion = applied;
        store.Save();
        return Data(answers.Build(p));
    }
});

app.MapPost("/api/players/{pid:guid}/checkout", (Guid pid, HttpRequest req) => Kept("checkout", pid, req));
app.MapPost("/api/players/{pid:guid}/sound-devices", (Guid pid, HttpRequest req) => Kept("sound-devices", pid, req));

app.MapPost("/api/players/{pid:guid}/authenticate", async (Guid pid, HttpRequest req) =>
{
    store.Keep("authenticate", pid, await Body(req));
    lock (store.Lock)
    {
        if (store.Player(pid) is not { } p) return Error(404, "PLAYER_NOT_FOUND");
        if (!p.Paired) return Error(403, "PLAYER_NOT_PAIRED");
        // Each answer is good for a full lifetime from now.
        p.Token ??= Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(32));
        p.TokenExpiresAt = DateTime.UtcNow + tokenLifetime;
        store.Save();
        var d = store.Data;
        return Data(new
        {
            token = p.Token, expiresAt = p.TokenExpiresAt, mqttHost = "127.0.0.1", mqttPort, mqttTls = false,
            organizationId = d.Organization.Id, locationId = d.Location.Id, zoneIds = store.ZonesOf(p), timeZone = d.Location.TimeZone,
            deviceName = p.Name, organizationName = d.Organization.Name, locationName = d.Location.Name,
        });
    }
});

// ── Zones and sync (bearer) ──

app.MapGet("/api/locations/{loc:guid}/zones", (Guid loc, HttpContext ctx) => WithLocation(ctx, loc, d => d.Zones.Select(ZoneWire).ToList()));

app.MapGet("/api/players/{pid:guid}/sync/status", (Guid pid, HttpContext ctx) => AsPlayer(ctx, pid, p =>
{
    var d = store.Data;
    var zones = store.ZonesOf(p);
    return Data(new
    {
        playerId = p.PlayerId, locationId = d.Location.Id, zoneIds = zones,
        schedule = zones.ToDictionary(z => z.ToString(), z => store.RevisionOf("schedule", z)),
        announcements = zones.ToDictionary(z => z.ToString(), z => store.RevisionOf("announcement", z)),
        hours = store.RevisionOf("hours", d.Location.Id),
        serverTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
        timeZone = d.Location.TimeZone, revisions = store.RevisionsFor(zones),
        deviceName = p.Name, locationName = d.Location.Name, organizationName = d.Organization.Name,
        announcementTiming = d.AnnouncementTiming,
    });
}));

app.MapGet("/api/zones/{zoneId:guid}/schedule", (Guid zoneId, HttpContext ctx) => AsCaller(ctx, d =>
    d.Zones.All(z => z.Id != zoneId) ? Error(404, "ZONE_NOT_FOUND") : Data(d.Schedule.Where(b => b.ZoneId == zoneId).Select(b => new
    {
        b.Id, b.ZoneId, b.PlaylistId, playlistName = d.Playlists.FirstOrDefault(p => p.Id == b.PlaylistId)?.Name ?? "",
        b.Label, b.StartTime, b.EndTime, b.DaysActive, b.DateFrom, b.DateUntil, b.IsActive, b.ShuffleOnEnd,
        b.HasPriority, b.ShuffleOnLoad, b.RuleChangeCutsTrack,
    }).ToList())));

app.MapGet("/api/playlists/{playlistId:guid}/tracks", (Guid playlistId, HttpContext ctx) => AsCaller(ctx, d =>
    d.Playlists.FirstOrDefault(p => p.Id == playlistId) is not { } list ? Error(404, "PLAYLIST_NOT_FOUND") : Data(list.Tracks.Select((t, i) => new
    {
        t.Id, t.Title, t.Artist, t.Album, t.PrimaryGenre, t.DurationSeconds, t.CoverUrl,
        fileUrl = FileUrl(ctx.Request, Media.TrackPath(t.Id)), waveformUrl = (string?)null, t.Vendor, t.RequiresLicense,
        sortOrder = i, t.Bpm, t.CamelotKey, t.Vocal, fileSizeBytes = media.SizeOf(Media.TrackPath(t.Id)),
    }).ToList())));

app.MapGet("/api/announcements", (HttpContext ctx) => AsCaller(ctx, d =>
{
    var list = d.Announcements.Select(a => new
    {
        a.Id, a.Name, startDate = a.StartDate ?? "", endDate = a.EndDate ?? "", a.StartTime, a.EndTime, a.DaysActive,
        a.MusicVolume, a.AnnounceVolume, a.IntervalMinutes, a.IsActive, a.TargetZoneIds, trackCount = a.Tracks.Count,
    }).ToList();
    return Results.Json(new { data = list, pagination = new { page = 1, pageSize = Math.Max(list.Count, 1), totalItems = list.Count } });
}));

app.MapGet("/api/announcements/{id:guid}", (Guid id, HttpContext ctx) => AsCaller(ctx, d =>
    d.Announcements.FirstOrDefault(a => a.Id == id) is not { } a ? Error(404, "ANNOUNCEMENT_NOT_FOUND") : Data(new
    {
        a.Id, a.Name,
        tracks = a.Tracks.Select((t, i) => new
        {
            sortOrder = i, t.TrackId, fileUrl = FileUrl(ctx.Request, Media.AnnouncementPath(a.Id, i)),
            fileName = t.FileName ?? $"{a.Name} {i + 1}.wav", mimeType = "audio/wav",
            fileSizeBytes = media.SizeOf(Media.AnnouncementPath(a.Id, i)), t.DurationSeconds,
        }).ToList(),
    })));

app.MapGet("/api/locations/{loc:guid}/working-hours", (Guid loc, HttpContext ctx) => WithLocation(ctx, loc, d => new { workingHours = d.WorkingHoursText }));
app.MapGet("/api/locations/{loc:guid}/adhan", (Guid loc, HttpContext ctx) => WithLocation(ctx, loc, d => d.Adhan));

app.MapGet("/api/locations/{loc:guid}/prayer-times", (Guid loc, int? days, HttpContext ctx) => WithLocation(ctx, loc, d =>
{
    var today = DateOnly.FromDateTime(TimeZoneInfo.ConvertTime(DateTime.UtcNow,
        TimeZoneInfo.TryFindSystemTimeZoneById(d.Location.TimeZone, out var tz) ? tz : TimeZoneInfo.Utc));
    var every = d.PrayerTimes.FirstOrDefault(p => string.IsNullOrEmpty(p.Date));
    return Enumerable.Range(0, Math.Clamp(days ?? 40, 1, 366)).Select(today.AddDays)
        .Select(day => (day, t: d.PrayerTimes.FirstOrDefault(p => p.Date == day.ToString("yyyy-MM-dd")) ?? every))
        .Where(x => x.t is not null)
        .Select(x => new { date = x.day.ToString("yyyy-MM-dd"), x.t!.Fajr, x.t.Sunrise, x.t.Dhuhr, x.t.Asr, x.t.Maghrib, x.t.Isha })
        .ToList();
}));

// ── Device control (bearer) ──

var control = app.MapGroup("/api/players/{pid:guid}/control");
control.MapGet("/policy", (Guid pid, HttpContext ctx) => AsPlayer(ctx, pid, _ => Data(store.State.Policy.ToWire())));

control.MapPost("/mode", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, _ =>
    {
        var policy = store.State.Policy;
        if (Str(b?["mode"]) != "central") return Error(400, "INVALID_MODE");
        if (Str(b?["policyVersion"]) != policy.Version.ToString()) return Error(409, "POLICY_VERSION_CONFLICT");
        policy.Mode = "central";
        return PolicyChanged(pid, "mode");
    });
});

control.MapPut("/pin", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, _ =>
    {
        var policy = store.State.Policy;
        if (Str(b?["newPin"]) is not { Length: > 0 } newPin) return Error(400, "PIN_REQUIRED");
        if (policy.PinHash is not null && PolicyRecord.Hash(Str(b?["currentPin"]) ?? "") != policy.PinHash) return Error(403, "PIN_MISMATCH");
        policy.PinHash = PolicyRecord.Hash(newPin);
        return PolicyChanged(pid, "pin");
    });
});

control.MapPost("/pin/remove", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, _ =>
    {
        var policy = store.State.Policy;
        if (policy.PinHash is null) return Data(policy.ToWire());
        if (PolicyRecord.Hash(Str(b?["currentPin"]) ?? "") != policy.PinHash) return Error(403, "PIN_MISMATCH");
        policy.PinHash = null;
        return PolicyChanged(pid, "pin-remove");
    });
});

control.MapPost("/unpair", (Guid pid, HttpContext ctx) => AsPlayer(ctx, pid, p =>
{
    Unpair(p);
    store.Keep("control", pid, new JsonObject { ["op"] = "unpair" });
    return Data(new { });
}));

control.MapPut("/applied-version", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, p =>
    {
        p.AppliedPolicyVersion = Str(b?["version"]);
        store.Save();
        store.Keep("control", pid, new JsonObject { ["op"] = "applied-version", ["version"] = p.AppliedPolicyVersion });
        return Data(new { version = p.AppliedPolicyVersion });
    });
});

control.MapPost("/track-changes", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, _ =>
    {
        store.Keep("track-changes", pid, b);
        return Data(new { accepted = Ids(b), rejected = Array.Empty<object>() });
    });
});

app.MapPut("/api/zones/{zoneId:guid}/state/device", async (Guid zoneId, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsCaller(ctx, d =>
    {
        if (d.Zones.All(z => z.Id != zoneId)) return Error(404, "ZONE_NOT_FOUND");
        store.Keep("zone-state", Caller(ctx)?.PlayerId, new JsonObject { ["zoneId"] = zoneId.ToString(), ["body"] = b?.DeepClone() });
        foreach (var field in Store.ZoneStateFields)
            if (b?[field] is JsonObject f && f["value"] is { } value)
                store.SetZoneField(zoneId, field, JsonSerializer.SerializeToElement(value),
                    DateTimeOffset.TryParse(Str(f["changedAt"]), out var at) ? at : DateTimeOffset.UtcNow);
        store.Save();
        return Data(new { zoneId, state = store.ZoneState(zoneId) });
    });
});

// ── Reports (bearer) ──

app.MapPost("/api/players/{pid:guid}/delivery-reports", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, _ =>
    {
        store.Keep("delivery-reports", pid, b);
        return Data(new { rejected = Array.Empty<object>() });
    });
});

app.MapPost("/api/players/{pid:guid}/play-logs", async (Guid pid, HttpContext ctx) =>
{
    var b = await Body(ctx.Request);
    return AsPlayer(ctx, pid, _ =>
    {
        store.Keep("play-logs", pid, b);
        return Data(new { accepted = Ids(b), rejected = Array.Empty<object>() });
    });
});

// ── Files and updates ──

app.MapMethods("/files/{**path}", ["GET", "HEAD"], (string path) =>
{
    var full = media.Full(path);
    if (!full.StartsWith(media.Root + Path.DirectorySeparatorChar, StringComparison.Ordinal) || !File.Exists(full)) return Results.NotFound();
    return Results.File(full, full.EndsWith(".wav") ? "audio/wav" : "application/octet-stream", enableRangeProcessing: true);
});

app.MapGet("/api/players/releases/latest", (string? variant, string? channel, HttpRequest req) =>
{
    ReleaseData? r;
    lock (store.Lock)
        r = store.Data.Releases
            .Where(x => x.Variant == variant && (channel is null || x.Channel == channel))
            .MaxBy(x => Version.TryParse(x.Version, out var v) ? v : new Version());
    return Data(r is null ? null : new
    {
        version = r.Version, notesMarkdown = r.NotesMarkdown, publishedAt = r.PublishedAt,
        sizeBytes = media.SizeOf(Media.ReleasePath(r)), downloadUrl = FileUrl(req, Media.ReleasePath(r)),
    });
});

// ── Admin (what an operator does in the dashboard) ──

app.MapGet("/admin/players", async () =>
{
    var connected = await broker.ClientIdsAsync();
    lock (store.Lock)
        return Results.Json(store.State.Players.Select(p => new
        {
            p.PlayerId, p.DeviceId, p.Name, p.Paired, p.PairedAt, p.Code, p.CodeExpiresAt, p.OsName, p.HardwareInfo,
            zoneIds = store.ZonesOf(p), p.AppliedPolicyVersion, p.LastCheckinAt, mqttConnected = connected.Contains($"player_{p.PlayerId}"),
        }).ToList());
});

app.MapPost("/admin/pair", async (HttpRequest req) =>
{
    var b = await Body(req);
    var code = Str(b?["code"])?.Replace("-", "").Replace(" ", "").ToUpperInvariant();
    lock (store.Lock)
    {
        if (store.State.Players.FirstOrDefault(p => p.Code == code && p.CodeExpiresAt > DateTime.UtcNow) is not { } p)
            return Error(404, "CODE_NOT_FOUND");
        p.Paired = true;
        p.PairedAt = DateTime.UtcNow;
        p.Code = null;
        p.Name = Str(b?["name"]) ?? p.Name ?? p.HardwareInfo ?? $"Player {p.PlayerId.ToString()[..8]}";
        p.ZoneIds = b?["zoneIds"] is JsonArray zones ? zones.Select(z => Guid.Parse(Str(z)!)).ToList() : null;
        store.Save();
        store.Keep("admin", p.PlayerId, new JsonObject { ["op"] = "pair", ["name"] = p.Name });
        return Results.Json(new { p.PlayerId, p.Name, pairingStatus = "Paired", zoneIds = store.ZonesOf(p) });
    }
});

app.MapPost("/admin/players/{pid:guid}/unpair", async (Guid pid) =>
{
    PlayerRecord? p;
    lock (store.Lock) p = store.Player(pid);
    if (p is null) return Error(404, "PLAYER_NOT_FOUND");
    var commandId = p.Paired ? await broker.CommandAsync(pid, "unpair", new JsonObject { ["reason"] = "unpaired by operator" }) : (Guid?)null;
    Unpair(p);
    store.Keep("admin", pid, new JsonObject { ["op"] = "unpair" });
    return Results.Json(new { playerId = pid, pairingStatus = "Unpaired", commandId });
});

app.MapPost("/admin/players/{target}/command", async (string target, HttpRequest req) =>
{
    var b = await Body(req);
    if (Str(b?["action"]) is not { Length: > 0 } action) return Error(400, "ACTION_REQUIRED");
    var parameters = b?["params"] as JsonObject ?? new JsonObject();
    // The billing state is the backend's answer, not the operator's: the same as every check-in answer.
    if (action == "subscription_status") parameters["status"] = answers.SubscriptionStatus;
    if (action == "location_quota_status")
    {
        parameters["location_id"] = store.Data.Location.Id.ToString();
        parameters["quota_closed"] = answers.LocationQuotaClosed;
        parameters["occurred_at"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }
    var sent = new List<object>();
    foreach (var p in Targets(target))
        sent.Add(new { playerId = p.PlayerId, commandId = await broker.CommandAsync(p.PlayerId, action, (JsonObject)parameters.DeepClone()) });
    return Results.Json(sent);
});

app.MapPost("/admin/players/{target}/signal/{**topic}", async (string target, string topic, HttpRequest req) =>
{
    var b = await Body(req);
    var sent = new List<Guid>();
    foreach (var p in Targets(target))
    {
        await broker.SignalAsync(p.PlayerId, topic, b?.DeepClone() ?? SignalPayload(p, topic));
        sent.Add(p.PlayerId);
    }
    return Results.Json(new { topic, players = sent });
});

app.MapPut("/admin/policy", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (store.Lock)
    {
        var policy = store.State.Policy;
        if (Str(b?["mode"]) is { } mode) policy.Mode = mode;
        if (b?["announcementMuteVisible"] is JsonValue mute && mute.TryGetValue<bool>(out var visible)) policy.AnnouncementMuteVisible = visible;
        if (b?.AsObject().ContainsKey("pin") == true) policy.PinHash = Str(b["pin"]) is { Length: > 0 } pin ? PolicyRecord.Hash(pin) : null;
        policy.Version++;
        store.Save();
    }
    await SignalAll("control-policy");
    return Data(store.State.Policy.ToWire());
});

app.MapPut("/admin/zones/{zoneId:guid}/state", async (Guid zoneId, HttpRequest req) =>
{
    var b = await Body(req);
    lock (store.Lock)
    {
        if (store.Data.Zones.All(z => z.Id != zoneId)) return Error(404, "ZONE_NOT_FOUND");
        foreach (var field in Store.ZoneStateFields)
            if (b?[field] is { } value) store.SetZoneField(zoneId, field, JsonSerializer.SerializeToElement(value), DateTimeOffset.UtcNow);
        store.Save();
    }
    await SignalAll("config", p => store.ZonesOf(p).Contains(zoneId));
    return Data(new { zoneId, state = store.ZoneState(zoneId) });
});

app.MapGet("/admin/data", () => { lock (store.Lock) return Results.Json(store.Data, Store.Json); });
app.MapPut("/admin/data/{section}", async (string section, HttpRequest req) =>
{
    try { return await DataChanged(store.PutSection(section, await Body(req))); }
    catch (Exception ex) when (ex is KeyNotFoundException or JsonException or InvalidDataException) { return Error(400, ex.Message); }
});
app.MapPost("/admin/data/reload", async () =>
{
    try { return await DataChanged(store.Load()); }
    catch (Exception ex) when (ex is JsonException or InvalidDataException or IOException) { return Error(400, ex.Message); }
});

app.MapGet("/admin/records", (string? kind, Guid? playerId) => Results.Json(store.Records(kind, playerId)));

app.Run();
return;

// ── Helpers ──

static IResult Data(object? payload) => Results.Json(new { data = payload });
static IResult Error(int status, string code) => Results.Json(new { error = new { code } }, statusCode: status);

static async Task<JsonNode?> Body(HttpRequest req)
{
    try { return await JsonNode.ParseAsync(req.Body); }
    catch (JsonException) { return null; }
}

static string? Str(JsonNode? n) => n is JsonValue v && v.TryGetValue<string>(out var s) ? s : null;

static List<Guid> Ids(JsonNode? b)
    => (b?["records"] as JsonArray ?? []).Select(r => Str(r?["id"])).Where(s => Guid.TryParse(s, out _)).Select(s => Guid.Parse(s!)).ToList();

static string FileUrl(HttpRequest req, string relative) => $"{req.Scheme}://{req.Host}/files/{relative}";

static string NewCode()
{
    const string alphabet = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
    return string.Concat(Enumerable.Range(0, 6).Select(_ => alphabet[RandomNumberGenerator.GetInt32(alphabet.Length)]));
}

PlayerRecord? Caller(HttpContext ctx)
{
    var header = ctx.Request.Headers.Authorization.ToString();
    lock (store.Lock)
        return store.PlayerByToken(header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : null);
}

// A paired player's bearer token, for any player.
IResult AsCaller(HttpContext ctx, Func<BackendData, IResult> answer)
{
    if (Caller(ctx) is null) return Error(401, "UNAUTHORIZED");
    lock (store.Lock) return answer(store.Data);
}

// The bearer token of the player the path names.
IResult AsPlayer(HttpContext ctx, Guid pid, Func<PlayerRecord, IResult> answer)
{
    var p = Caller(ctx);
    if (p is null) return Error(401, "UNAUTHORIZED");
    if (p.PlayerId != pid) return Error(403, "FORBIDDEN");
    lock (store.Lock) return answer(p);
}

IResult WithLocation(HttpContext ctx, Guid loc, Func<BackendData, object?> payload)
    => AsCaller(ctx, d => d.Location.Id == loc ? Data(payload(d)) : Error(404, "LOCATION_NOT_FOUND"));

async Task<IResult> Kept(string kind, Guid pid, HttpRequest req)
{
    store.Keep(kind, pid, await Body(req));
    lock (store.Lock) return store.Player(pid) is null ? Error(404, "PLAYER_NOT_FOUND") : Data(new { });
}

object ZoneWire(ZoneData z) => new
{
    z.Id, z.Name, z.Volume, z.IsActive, z.AudioDevice, z.AudioOutput, z.AgcPreset, z.FadeDuration, state = store.ZoneState(z.Id),
};

// Called under the store lock, from the player's own control calls; the other players hear it as a control-policy signal.
IResult PolicyChanged(Guid pid, string op)
{
    store.State.Policy.Version++;
    store.Save();
    store.Keep("control", pid, new JsonObject { ["op"] = op, ["version"] = store.State.Policy.Version.ToString() });
    var others = store.State.Players.Where(p => p.Paired && p.PlayerId != pid).ToList();
    _ = Task.Run(async () => { foreach (var p in others) await broker.SignalAsync(p.PlayerId, "control-policy", SignalPayload(p, "control-policy")); });
    return Data(store.State.Policy.ToWire());
}

void Unpair(PlayerRecord p)
{
    lock (store.Lock)
    {
        p.Paired = false;
        p.Token = null;
        p.PairedAt = null;
        store.Save();
    }
}

List<PlayerRecord> Targets(string target)
{
    lock (store.Lock)
        return target == "all"
            ? store.State.Players.Where(p => p.Paired).ToList()
            : Guid.TryParse(target, out var id) && store.Player(id) is { } p ? [p] : [];
}

// The payload a signal carries when the operator gives none.
JsonNode SignalPayload(PlayerRecord p, string topic)
{
    lock (store.Lock)
    {
        var d = store.Data;
        var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        var parts = topic.Split('/');
        switch (topic)
        {
            case "timezone":
                return new JsonObject { ["time_zone"] = d.Location.TimeZone, ["location_id"] = d.Location.Id.ToString() };
            case "control-policy":
                var policy = store.State.Policy;
                return new JsonObject
                {
                    ["mode"] = policy.Mode, ["version"] = policy.Version.ToString(),
                    ["announcement_mute_visible"] = policy.AnnouncementMuteVisible, ["pin_hash"] = policy.PinHash, ["timestamp"] = now,
                };
            case "config":
                var own = store.ZonesOf(p);
                return new JsonObject
                {
                    ["zones"] = new JsonArray(d.Zones.Where(z => own.Contains(z.Id)).Select(z => (JsonNode)new JsonObject
                    {
                        ["id"] = z.Id.ToString(), ["name"] = z.Name, ["volume"] = z.Volume, ["is_active"] = z.IsActive,
                        ["audio_device"] = z.AudioDevice, ["audio_output"] = z.AudioOutput, ["agc_preset"] = z.AgcPreset,
                        ["fade_duration"] = z.FadeDuration, ["state"] = JsonSerializer.SerializeToNode(store.ZoneState(z.Id)),
                    }).ToArray()),
                };
        }
        if (parts is ["zone", var zone, "config"])
            return new JsonObject { ["event"] = d.Zones.Any(z => z.Id.ToString() == zone) ? "updated" : "zone_deleted" };
        var (kind, scope) = parts is ["zone", var zoneText, var zoneKind] && Guid.TryParse(zoneText, out var zoneId)
            ? (zoneKind, zoneId)
            : (topic.Replace('-', '_'), d.Location.Id);
        return new JsonObject { ["revision"] = store.RevisionOf(kind, scope), ["timestamp"] = now };
    }
}

async Task SignalAll(string topic, Func<PlayerRecord, bool>? which = null)
{
    foreach (var p in Targets("all").Where(which ?? (_ => true)))
        await broker.SignalAsync(p.PlayerId, topic, SignalPayload(p, topic));
}

// After the data moved: new media files, then the signal of each moved revision to the players it concerns.
async Task<IResult> DataChanged(List<(string Kind, Guid Scope)> moved)
{
    media.Ensure(store.Data);
    foreach (var (kind, scope) in moved)
    {
        switch (kind)
        {
            case "schedule" or "announcement":
                await SignalAll($"zone/{scope}/{kind}", p => store.ZonesOf(p).Contains(scope));
                break;
            case "zones":
                await SignalAll("config");
                break;
            default:
                await SignalAll(kind.Replace('_', '-'));
                break;
        }
    }
    return Results.Json(new { moved = moved.Select(m => new { kind = m.Kind, scopeId = m.Scope }) });
}

public partial class Program;
