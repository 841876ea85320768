// Stand-in for the FenvaLin cloud backend (REST + MQTT broker), which can't be had here: its data model and state.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace FenvaLin.Backend.Stub;

/// <summary>What the operator edits: backend-data.json. Names on the wire follow the player's DTOs.</summary>
public sealed class BackendData
{
    public Named Organization { get; set; } = new();
    public LocationData Location { get; set; } = new();
    public List<ZoneData> Zones { get; set; } = [];
    public List<PlaylistData> Playlists { get; set; } = [];
    public List<ScheduleBlockData> Schedule { get; set; } = [];
    public List<AnnouncementData> Announcements { get; set; } = [];
    /// <summary>Served as a string; an object written here is served as its JSON text.</summary>
    public JsonElement? WorkingHours { get; set; }
    public AdhanData Adhan { get; set; } = new();
    /// <summary>An entry without a date stands for every day without an entry of its own.</summary>
    public List<PrayerDayData> PrayerTimes { get; set; } = [];
    public TimingData? AnnouncementTiming { get; set; }
    public List<ReleaseData> Releases { get; set; } = [];

    [JsonIgnore]
    public string? WorkingHoursText => WorkingHours is not { } w || w.ValueKind == JsonValueKind.Null ? null
        : w.ValueKind == JsonValueKind.String ? w.GetString() : w.GetRawText();
}

public class Named { public Guid Id { get; set; } public string Name { get; set; } = ""; }
public sealed class LocationData : Named { public string TimeZone { get; set; } = "UTC"; }

public sealed class ZoneData : Named
{
    public int Volume { get; set; } = 100;
    public bool IsActive { get; set; } = true;
    public string? AudioDevice { get; set; }
    public string? AudioOutput { get; set; }
    public string? AgcPreset { get; set; }
    public int FadeDuration { get; set; } = 3;
}

public sealed class PlaylistData : Named { public List<TrackData> Tracks { get; set; } = []; }

public sealed class TrackData
{
    public Guid Id { get; set; }
    public string Title { get; set; } = "";
    public string Artist { get; set; } = "";
    public string? Album { get; set; }
    public string? PrimaryGenre { get; set; }
    public int DurationSeconds { get; set; } = 30;
    public string? CoverUrl { get; set; }
    public string Vendor { get; set; } = "";
    public bool RequiresLicense { get; set; }
    public int? Bpm { get; set; }
    public string? CamelotKey { get; set; }
    public string? Vocal { get; set; }
}

public sealed class ScheduleBlockData
{
    public Guid Id { get; set; }
    public Guid ZoneId { get; set; }
    public Guid PlaylistId { get; set; }
    public string Label { get; set; } = "";
    public string StartTime { get; set; } = "00:00";
    public string EndTime { get; set; } = "23:59";
    public int DaysActive { get; set; } = 127;
    public string? DateFrom { get; set; }
    public string? DateUntil { get; set; }
    public bool IsActive { get; set; } = true;
    public bool ShuffleOnEnd { get; set; }
    public bool HasPriority { get; set; }
    public bool ShuffleOnLoad { get; set; }
    public bool RuleChangeCutsTrack { get; set; }
}

public sealed class AnnouncementData : Named
{
    public string? StartDate { get; set; }
    public string? EndDate { get; set; }
    public string StartTime { get; set; } = "00:00";
    public string EndTime { get; set; } = "23:59";
    public int DaysActive { get; set; } = 127;
    public int MusicVolume { get; set; } = 30;
    public int AnnounceVolume { get; set; } = 100;
    public int? IntervalMinutes { get; set; }
    public bool IsActive { get; set; } = true;
    public List<Guid> TargetZoneIds { get; set; } = [];
    public List<AnnouncementTrackData> Tracks { get; set; } = [];
}

public sealed class AnnouncementTrackData
{
    public Guid? TrackId { get; set; }
    public string? FileName { get; set; }
    public int DurationSeconds { get; set; } = 5;
}

public sealed class AdhanData
{
    public bool Enabled { get; set; }
    public string City { get; set; } = "";
    public int Method { get; set; }
    public string? Tune { get; set; }
    public int PauseBefore { get; set; }
    public int ResumeAfter { get; set; }
    public double? Latitude { get; set; }
    public double? Longitude { get; set; }
}

public sealed class PrayerDayData
{
    public string? Date { get; set; }
    public string Fajr { get; set; } = "";
    public string Sunrise { get; set; } = "";
    public string Dhuhr { get; set; } = "";
    public string Asr { get; set; } = "";
    public string Maghrib { get; set; } = "";
    public string Isha { get; set; } = "";
}

public sealed class TimingData { public int DuckSeconds { get; set; } public int HoldSeconds { get; set; } public int RestoreSeconds { get; set; } }

public sealed class ReleaseData
{
    public string Variant { get; set; } = "";
    public string Channel { get; set; } = "stable";
    public string Version { get; set; } = "";
    public string? NotesMarkdown { get; set; }
    public DateTime PublishedAt { get; set; }
}

/// <summary>One player as the backend knows it: pairing, token, zones.</summary>
public sealed class PlayerRecord
{
    public Guid PlayerId { get; set; }
    public string DeviceId { get; set; } = "";
    public string? OsName { get; set; }
    public string? HardwareInfo { get; set; }
    public string? Code { get; set; }
    public DateTime CodeExpiresAt { get; set; }
    public bool Paired { get; set; }
    public DateTime? PairedAt { get; set; }
    public string? Name { get; set; }
    /// <summary>Null: every zone of the location.</summary>
    public List<Guid>? ZoneIds { get; set; }
    public string? Token { get; set; }
    public DateTime TokenExpiresAt { get; set; }
    public string? AppliedPolicyVersion { get; set; }
    public DateTime? LastCheckinAt { get; set; }
}

/// <summary>The location's on-site control policy.</summary>
public sealed class PolicyRecord
{
    public string Mode { get; set; } = "central";
    public bool AnnouncementMuteVisible { get; set; }
    public string? PinHash { get; set; }
    public int Version { get; set; } = 1;

    public object ToWire() => new { mode = Mode, announcementMuteVisible = AnnouncementMuteVisible, pinHash = PinHash, version = Version.ToString() };

    /// <summary>PIN hash as served: lowercase hex SHA-256 of the PIN's UTF-8 bytes.</summary>
    public static string Hash(string pin) => Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(pin)));
}

public sealed class StampedValue { public JsonElement Value { get; set; } public DateTimeOffset? ChangedAt { get; set; } }

/// <summary>What the backend keeps between runs (players, policy, zone states, revisions); the records stay in memory.</summary>
public sealed class PersistedState
{
    public List<PlayerRecord> Players { get; set; } = [];
    public PolicyRecord Policy { get; set; } = new();
    /// <summary>zone id → field (paused, volume, muted, announcementsMuted) → value.</summary>
    public Dictionary<Guid, Dictionary<string, StampedValue>> ZoneStates { get; set; } = [];
    /// <summary>"kind|scopeId" → revision and the content hash it was given for.</summary>
    public Dictionary<string, RevisionRecord> Revisions { get; set; } = [];
}

public sealed class RevisionRecord { public long Revision { get; set; } public string Hash { get; set; } = ""; }

public sealed record Record(long Seq, string Kind, Guid? PlayerId, DateTime At, JsonNode? Body);

/// <summary>
/// The check-in answer, built in this one place. This stand-in is no billing system and answers
/// unpaid: subscription "expired" and the location quota closed, in every answer and in every
/// subscription_status / location_quota_status command it publishes.
/// </summary>
public class CheckinAnswers(Store store)
{
    public virtual string SubscriptionStatus => "expired";
    public virtual bool LocationQuotaClosed => true;

    /// <summary>Called under the store lock.</summary>
    public virtual object Build(PlayerRecord p) => new
    {
        name = p.Name,
        pairingStatus = p.Paired ? "Paired" : "Unpaired",
        locationId = p.Paired ? store.Data.Location.Id : (Guid?)null,
        checkedInAt = DateTime.UtcNow,
        subscriptionStatus = SubscriptionStatus,
        locationQuotaClosed = LocationQuotaClosed,
        unplayablePlaylistIds = (Guid[]?)null,
        controlPolicy = p.Paired ? store.State.Policy.ToWire() : null,
        syncRevisions = p.Paired ? store.RevisionsFor(store.ZonesOf(p)) : null,
    };
}

/// <summary>The data file, the state file and the records, behind one lock.</summary>
public sealed class Store
{
    public static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web) { WriteIndented = true };
    public static readonly string[] ZoneStateFields = ["paused", "volume", "muted", "announcementsMuted"];

    private readonly string _statePath;
    private readonly List<Record> _records = [];
    private long _seq;

    public Store(string dataPath, string workDir)
    {
        DataPath = dataPath;
        WorkDir = workDir;
        Directory.CreateDirectory(workDir);
        _statePath = Path.Combine(workDir, "state.json");
        State = File.Exists(_statePath)
            ? JsonSerializer.Deserialize<PersistedState>(File.ReadAllText(_statePath), Json) ?? new()
            : new();
        Data = new();
    }

    public object Lock { get; } = new();
    public string DataPath { get; }
    public string WorkDir { get; }
    public BackendData Data { get; private set; }
    public PersistedState State { get; }

    /// <summary>Reads the data file and gives back the (kind, scope) pairs whose revision moved.</summary>
    public List<(string Kind, Guid Scope)> Load()
    {
        var data = JsonSerializer.Deserialize<BackendData>(File.ReadAllText(DataPath), Json)
                   ?? throw new InvalidDataException($"{DataPath} holds no data");
        return Apply(data);
    }

    /// <summary>Replaces one top-level section of the data file and writes the file back.</summary>
    public List<(string Kind, Guid Scope)> PutSection(string section, JsonNode? value)
    {
        lock (Lock)
        {
            var root = JsonSerializer.SerializeToNode(Data, Json)!.AsObject();
            var key = root.Select(p => p.Key).FirstOrDefault(k => string.Equals(k, section, StringComparison.OrdinalIgnoreCase))
                      ?? throw new KeyNotFoundException($"no section '{section}'");
            if (value is null && key is not ("workingHours" or "announcementTiming")) throw new InvalidDataException($"'{key}' takes a JSON value");
            root[key] = value?.DeepClone();
            var data = root.Deserialize<BackendData>(Json) ?? throw new InvalidDataException("no data");
            File.WriteAllText(DataPath, JsonSerializer.Serialize(data, Json));
            return Apply(data);
        }
    }

    private List<(string Kind, Guid Scope)> Apply(BackendData data)
    {
        lock (Lock)
        {
            Data = data;
            var moved = new List<(string, Guid)>();
            foreach (var (kind, scope, content) in Contents(data))
            {
                var hash = Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(content, Json))));
                var key = $"{kind}|{scope}";
                if (State.Revisions.TryGetValue(key, out var rev) && rev.Hash == hash) continue;
                State.Revisions[key] = new RevisionRecord { Revision = (rev?.Revision ?? 0) + 1, Hash = hash };
                moved.Add((kind, scope));
            }
            Save();
            return moved;
        }
    }

    /// <summary>What each revision covers. "names" moves the names signal only; it is no sync kind.</summary>
    private static IEnumerable<(string Kind, Guid Scope, object? Content)> Contents(BackendData d)
    {
        var loc = d.Location.Id;
        foreach (var z in d.Zones)
        {
            var blocks = d.Schedule.Where(b => b.ZoneId == z.Id).ToList();
            var lists = d.Playlists.Where(p => blocks.Any(b => b.PlaylistId == p.Id));
            yield return ("schedule", z.Id, new { blocks, lists });
            yield return ("announcement", z.Id, d.Announcements.Where(a => a.TargetZoneIds.Contains(z.Id)).ToList());
        }
        yield return ("hours", loc, d.WorkingHoursText);
        yield return ("prayer_times", loc, new { d.Adhan, d.PrayerTimes });
        yield return ("timezone", loc, d.Location.TimeZone);
        yield return ("zones", loc, d.Zones);
        yield return ("names", loc, new { org = d.Organization.Name, loc = d.Location.Name });
    }

    public long RevisionOf(string kind, Guid scope) => State.Revisions.TryGetValue($"{kind}|{scope}", out var r) ? r.Revision : 0;

    /// <summary>The sync revisions a player sees: its zones' schedule and announcements, and the location kinds.</summary>
    public List<object> RevisionsFor(IEnumerable<Guid> zoneIds)
    {
        var loc = Data.Location.Id;
        var list = new List<object>();
        foreach (var z in zoneIds)
        {
            list.Add(new { kind = "schedule", scopeId = z, revision = RevisionOf("schedule", z) });
            list.Add(new { kind = "announcement", scopeId = z, revision = RevisionOf("announcement", z) });
        }
        foreach (var kind in new[] { "hours", "prayer_times", "timezone", "zones" })
            list.Add(new { kind, scopeId = loc, revision = RevisionOf(kind, loc) });
        return list;
    }

    public List<Guid> ZonesOf(PlayerRecord p)
        => p.ZoneIds is null ? Data.Zones.Select(z => z.Id).ToList() : p.ZoneIds.Where(id => Data.Zones.Any(z => z.Id == id)).ToList();

    public PlayerRecord? Player(Guid id) => State.Players.FirstOrDefault(p => p.PlayerId == id);

    public PlayerRecord? PlayerByToken(string? token)
        => string.IsNullOrEmpty(token) ? null : State.Players.FirstOrDefault(p => p.Paired && p.Token == token);

    /// <summary>The zone's stored state, each field with its value and changedAt; unset fields take the defaults.</summary>
    public object ZoneState(Guid zoneId)
    {
        State.ZoneStates.TryGetValue(zoneId, out var s);
        object Field(string name, object fallback)
            => s is not null && s.TryGetValue(name, out var v)
                ? new { value = v.Value, changedAt = v.ChangedAt?.UtcDateTime }
                : new { value = fallback, changedAt = (DateTime?)null };
        return new Dictionary<string, object>
        {
            ["paused"] = Field("paused", false),
            ["volume"] = Field("volume", 100),
            ["muted"] = Field("muted", false),
            ["announcementsMuted"] = Field("announcementsMuted", false),
        };
    }

    /// <summary>Sets a field unless the stored one changed later.</summary>
    public void SetZoneField(Guid zoneId, string field, JsonElement value, DateTimeOffset? changedAt)
    {
        if (!State.ZoneStates.TryGetValue(zoneId, out var s)) State.ZoneStates[zoneId] = s = [];
        if (s.TryGetValue(field, out var old) && old.ChangedAt > changedAt) return;
        s[field] = new StampedValue { Value = value.Clone(), ChangedAt = changedAt };
    }

    public void Save()
    {
        lock (Lock)
        {
            var tmp = _statePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(State, Json));
            File.Move(tmp, _statePath, true);
        }
    }

    public void Keep(string kind, Guid? playerId, JsonNode? body)
    {
        lock (_records)
        {
            _records.Add(new Record(++_seq, kind, playerId, DateTime.UtcNow, body));
            if (_records.Count > 20000) _records.RemoveRange(0, 1000);
        }
    }

    public List<Record> Records(string? kind, Guid? playerId)
    {
        lock (_records)
            return _records.Where(r => (kind is null || r.Kind == kind) && (playerId is null || r.PlayerId == playerId)).ToList();
    }
}
