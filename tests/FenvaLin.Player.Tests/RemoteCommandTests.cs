using System.Net.Http.Json;
using System.Text.Json.Nodes;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Tests.Support;
using static FenvaLin.Player.Tests.Support.StandInData;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Un4seen.Bass;

namespace FenvaLin.Player.Tests;

/// <summary>
/// Commands and signals the management side publishes over MQTT (sent here through the
/// backend stand-in's admin endpoints) reach the player through its broker session, the inbound
/// router, the lifecycle's command handler and the sync signals, and act on the player; each
/// command's delivery report and the zones' status messages come back to the stand-in.
/// </summary>
public class RemoteCommandTests
{
    private static readonly Guid MorningAcousticId = Guid.Parse("0bbb2cda-8f66-5120-8fb4-c84a82f13e06");

    /// <summary>The download loop looks again soon after its queue runs empty, not after 10 s.</summary>
    private static readonly Dictionary<string, string?> QuickDownloads = new() { ["Player:Download:EmptyQueueDelayMs"] = "500" };

    /// <summary>The streams of one playlist's tracks in the given state (Main Floor plays Morning Acoustic, the Terrace Evening Lounge).</summary>
    private static List<BassStandInChannel> Streams(PlayerHost player, string[] tracks, string state = "playing") =>
        PlaybackSupport.Streams(player, state).Where(c => tracks.Contains(Path.GetFileName(c.File!))).ToList();

    private static void Applied(JsonObject report) =>
        Assert.True(report["stage"]!.GetValue<string>() == "applied", report.ToJsonString());

    /// <summary>The zone's status messages the stand-in's broker kept, newest last.</summary>
    private static async Task<List<JsonObject>> StatusAsync(BackendHost backend, Guid zoneId) =>
        (await backend.RecordsAsync("mqtt-status")).Select(r => r!["body"]!["payload"]!.AsObject())
            .Where(p => p["zone_id"]!.GetValue<string>() == zoneId.ToString()).ToList();

    /// <summary>Pairs as the pairing page does, without starting the player yet.</summary>
    private static async Task<PlayerHost> PairAsync(BackendHost backend)
    {
        var player = PlayerHost.Create(backend);
        await player.PairAsync(backend);
        return player;
    }

    [Fact]
    public async Task Zone_commands_pause_resume_skip_stop_and_set_the_volume_of_a_zones_stream_and_its_status_follows()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend, QuickDownloads);
        try
        {
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count > 0 && Streams(player, EveningLounge).Count > 0,
                TimeSpan.FromSeconds(20), "both zones playing");
            // The status the player publishes names the zone's track while it plays.
            await PlayerHost.WaitUntil(async () => (await StatusAsync(backend, MainFloor)).Any(s =>
                s["state"]!.GetValue<string>() == "playing" && s["playlist_id"]?.GetValue<string>() == MorningAcousticId.ToString()
                && s["track_id"] is not null && s["track_title"] is not null), TimeSpan.FromSeconds(15), "a playing status");

            // pause acts on the zone named, and only on it; the status says paused.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "pause", new { zone_id = MainFloor }));
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count == 0 && Streams(player, MorningAcoustic, "paused").Count > 0,
                TimeSpan.FromSeconds(10), "Main Floor paused");
            Assert.NotEmpty(Streams(player, EveningLounge));
            Assert.True(player.Get<ZoneStateStore>().Get(MainFloor).Paused);
            await PlayerHost.WaitUntil(async () => (await StatusAsync(backend, MainFloor)).Last()["state"]!.GetValue<string>() == "paused",
                TimeSpan.FromSeconds(15), "a paused status");

            // play resumes it.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "play", new { zone_id = MainFloor }));
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count > 0, TimeSpan.FromSeconds(10), "Main Floor resumed");
            Assert.False(player.Get<ZoneStateStore>().Get(MainFloor).Paused);

            // volume sets the level the stream is heard at, and the status reports it.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "volume", new { zone_id = MainFloor, level = 40 }));
            // Any of the zone's streams: a cross-fade may hold two for a moment.
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Any(s => Math.Abs(s.HeardVolume - 0.4f) < 0.02f),
                TimeSpan.FromSeconds(15), "Main Floor at 40 %");
            await PlayerHost.WaitUntil(async () => (await StatusAsync(backend, MainFloor)).Last()["volume"]!.GetValue<int>() == 40,
                TimeSpan.FromSeconds(15), "the status at 40");

            // skip moves on to another track.
            var before = Streams(player, MorningAcoustic).First().File;
            Applied(await RemoteCommandSupport.CommandAsync(backend, "skip", new { zone_id = MainFloor }));
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Any(s => s.File != before), TimeSpan.FromSeconds(10), "the next track");

            // stop ends the zone's stream.
            var playing = Streams(player, MorningAcoustic).Select(s => s.Handle).ToHashSet();
            Applied(await RemoteCommandSupport.CommandAsync(backend, "stop", new { zone_id = MainFloor }));
            await PlayerHost.WaitUntil(() => !Streams(player, MorningAcoustic).Any(s => playing.Contains(s.Handle)),
                TimeSpan.FromSeconds(10), "Main Floor's stream stopped");

            // Without a zone the command acts on every zone of the device.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "pause"));
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count == 0 && Streams(player, EveningLounge).Count == 0,
                TimeSpan.FromSeconds(10), "both zones paused");
            Assert.True(player.Get<ZoneStateStore>().Get(Terrace).Paused);
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task Device_commands_resync_reset_and_report_sound_devices_and_an_unknown_one_fails()
    {
        await using var backend = await BackendHost.StartAsync();
        var player = await PlaybackSupport.PairAndStartAsync(backend, QuickDownloads);
        try
        {
            var tracks = Path.Combine(player.Folder, "data", "tracks");
            string? file = null;
            await PlayerHost.WaitUntil(() => (file = MorningAcoustic.Concat(EveningLounge).Select(t => Path.Combine(tracks, t))
                .FirstOrDefault(File.Exists)) is not null, TimeSpan.FromSeconds(20), "a track downloaded");
            var written = File.GetLastWriteTimeUtc(file!);

            // refresh_schedule: a full sync reaches the server for every step.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "refresh_schedule"));

            // refresh_soundcards: the device list goes to the server again.
            var devices = (await backend.RecordsAsync("sound-devices")).Count;
            Applied(await RemoteCommandSupport.CommandAsync(backend, "refresh_soundcards"));
            Assert.True((await backend.RecordsAsync("sound-devices")).Count > devices);

            // refresh_data: the zone states are read back from the server, dropping a local level.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "volume", new { zone_id = MainFloor, level = 40 }));
            Assert.Equal(40, player.Get<ZoneStateStore>().Get(MainFloor).Volume);
            Applied(await RemoteCommandSupport.CommandAsync(backend, "refresh_data"));
            Assert.Equal(100, player.Get<ZoneStateStore>().Get(MainFloor).Volume);
            // ... and keeps the downloaded files.
            Assert.Equal(written, File.GetLastWriteTimeUtc(file!));

            // full_reset: the downloaded files are deleted and downloaded again.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "full_reset"));
            await PlayerHost.WaitUntil(() => File.Exists(file!) && File.GetLastWriteTimeUtc(file!) > written,
                TimeSpan.FromSeconds(20), "the track downloaded again");

            // A command the player does not know fails instead of being dropped.
            var unknown = await RemoteCommandSupport.CommandAsync(backend, "reboot");
            Assert.Equal("failed", unknown["stage"]!.GetValue<string>());
            Assert.Equal("unknown command", unknown["reason"]!.GetValue<string>());
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task Server_state_commands_set_the_subscription_the_location_quota_and_the_unplayable_playlists()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend, QuickDownloads);
        try
        {
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count > 0 && Streams(player, EveningLounge).Count > 0,
                TimeSpan.FromSeconds(20), "both zones playing");
            var block = player.Get<PlaybackBlockState>();

            // The stand-in fills in its own (paid) answer: nothing is blocked.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "subscription_status"));
            Applied(await RemoteCommandSupport.CommandAsync(backend, "location_quota_status"));
            Assert.Equal(PlaybackBlockReason.None, block.Reason);

            // A playlist marked unplayable stops the zone playing it; the other zone plays on.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "unplayable_playlists", new
            {
                playlist_ids = $"[\"{MorningAcousticId}\"]",
                occurred_at = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            }));
            Assert.Contains(MorningAcousticId, player.Get<UnplayablePlaylistState>().PlaylistIds);
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count == 0, TimeSpan.FromSeconds(10), "Main Floor quiet");
            Assert.NotEmpty(Streams(player, EveningLounge));

            // A malformed set is refused whole.
            var malformed = await RemoteCommandSupport.CommandAsync(backend, "unplayable_playlists", new { playlist_ids = "[\"x\"]", occurred_at = 1 });
            Assert.Equal("failed", malformed["stage"]!.GetValue<string>());
            Assert.Contains(MorningAcousticId, player.Get<UnplayablePlaylistState>().PlaylistIds);

            // A lapsed subscription (test code's own message, the stand-in never sends one while
            // paid) silences every zone.
            var playerId = await RemoteCommandSupport.PlayerIdAsync(backend);
            var expired = Guid.NewGuid();
            await RemoteCommandSupport.PublishCommandAsync(backend, playerId,
                RemoteCommandSupport.Command("subscription_status", expired, parameters: new { status = "expired" }));
            Applied(await RemoteCommandSupport.ReportAsync(backend, expired.ToString()));
            Assert.Equal(PlaybackBlockReason.SubscriptionExpired, block.Reason);
            await PlayerHost.WaitUntil(() => Streams(player, EveningLounge).Count == 0, TimeSpan.FromSeconds(10), "every zone quiet");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task Retained_real_time_commands_old_commands_and_repeats_are_refused()
    {
        await using var backend = await BackendHost.StartAsync();
        var player = await PairAsync(backend);
        try
        {
            var playerId = await RemoteCommandSupport.PlayerIdAsync(backend);
            // A pause left retained on the broker from an earlier session reaches the player as it
            // subscribes, and is refused.
            var retained = Guid.NewGuid();
            await RemoteCommandSupport.PublishCommandAsync(backend, playerId, RemoteCommandSupport.Command("pause", retained), retain: true);
            Assert.True(await player.Get<PlayerLifecycleService>().StartAsync(), "online start");
            var refused = await RemoteCommandSupport.ReportAsync(backend, retained.ToString());
            Assert.Equal("failed", refused["stage"]!.GetValue<string>());
            Assert.StartsWith("retained", refused["reason"]!.GetValue<string>());
            Assert.False(player.Get<ZoneStateStore>().Get(MainFloor).Paused);

            // A command sent longer ago than the server's window is refused as expired, once the
            // player knows the server's clock from its sync.
            await PlayerHost.WaitUntil(() => player.Get<DeliveryTracker>().IsStale(DateTimeOffset.UtcNow.AddMinutes(-2), out _),
                TimeSpan.FromSeconds(10), "the server's clock");
            var old = Guid.NewGuid();
            await RemoteCommandSupport.PublishCommandAsync(backend, playerId, RemoteCommandSupport.Command("pause", old, TimeSpan.FromMinutes(2)));
            var expired = await RemoteCommandSupport.ReportAsync(backend, old.ToString());
            Assert.Equal("failed", expired["stage"]!.GetValue<string>());
            Assert.StartsWith("expired", expired["reason"]!.GetValue<string>());
            Assert.False(player.Get<ZoneStateStore>().Get(MainFloor).Paused);

            // The same command delivered twice runs once.
            var devices = (await backend.RecordsAsync("sound-devices")).Count;
            var twice = Guid.NewGuid();
            var payload = RemoteCommandSupport.Command("refresh_soundcards", twice);
            await RemoteCommandSupport.PublishCommandAsync(backend, playerId, payload);
            await RemoteCommandSupport.PublishCommandAsync(backend, playerId, payload);
            Applied(await RemoteCommandSupport.ReportAsync(backend, twice.ToString()));
            // A fresh command after both is the mark that the repeat has been seen.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "pause", new { zone_id = MainFloor }));
            Assert.True(player.Get<ZoneStateStore>().Get(MainFloor).Paused);
            var reports = await RemoteCommandSupport.ReportsAsync(backend, twice.ToString());
            Assert.Equal(["received", "applied"], reports.Select(r => r["stage"]!.GetValue<string>()));
            Assert.Equal(devices + 1, (await backend.RecordsAsync("sound-devices")).Count);

            // A store failure other than a repeat is no repeat: with the reports' table gone, a
            // fresh command still runs, untracked.
            using (var scope = player.Get<IServiceScopeFactory>().CreateScope())
                await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().Database.ExecuteSqlRawAsync("DROP TABLE \"DeliveryReports\"");
            await RemoteCommandSupport.PublishCommandAsync(backend, playerId,
                RemoteCommandSupport.Command("play", Guid.NewGuid(), parameters: new { zone_id = MainFloor }));
            await PlayerHost.WaitUntil(() => !player.Get<ZoneStateStore>().Get(MainFloor).Paused,
                TimeSpan.FromSeconds(10), "the untracked resume");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task Unpair_command_ends_the_pairing_after_its_report()
    {
        await using var backend = await BackendHost.StartAsync();
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            var lifecycle = player.Get<PlayerLifecycleService>();
            var unpaired = false;
            lifecycle.UnpairRequested += () => unpaired = true;

            // Sent as the bare command, so the stand-in still takes the player's report on it.
            Applied(await RemoteCommandSupport.CommandAsync(backend, "unpair", new { reason = "moved to another shop" }));
            await PlayerHost.WaitUntil(() => unpaired, TimeSpan.FromSeconds(10), "the pairing page asked for");
            using var scope = player.Services.CreateScope();
            Assert.False(await scope.ServiceProvider.GetRequiredService<IPairingService>().IsPairedAsync());
            Assert.False(player.Get<IMqttService>().IsConnected);
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task A_deleted_zone_stops_and_a_changed_zone_schedule_is_fetched_and_played()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend, QuickDownloads);
        try
        {
            await PlayerHost.WaitUntil(() => Streams(player, MorningAcoustic).Count > 0 && Streams(player, EveningLounge).Count > 0,
                TimeSpan.FromSeconds(20), "both zones playing");

            // zone_deleted on the Terrace's config topic stops its audio.
            var terrace = Streams(player, EveningLounge).Select(s => s.Handle).ToHashSet();
            await backend.PostAsync($"/admin/players/all/signal/zone/{Terrace}/config", new { @event = "zone_deleted" });
            await PlayerHost.WaitUntil(() => !Streams(player, EveningLounge).Any(s => terrace.Contains(s.Handle)),
                TimeSpan.FromSeconds(10), "the Terrace's stream stopped");

            // The Terrace's block now plays Morning Acoustic: the stand-in signals the zone's
            // schedule, and the player fetches it and switches.
            var data = (await backend.Admin.GetFromJsonAsync<JsonObject>("/admin/data"))!;
            var schedule = data["schedule"]!.DeepClone().AsArray();
            var block = schedule.Single(b => b!["zoneId"]!.GetValue<string>() == Terrace.ToString())!;
            block["playlistId"] = MorningAcousticId.ToString();
            block["ruleChangeCutsTrack"] = true;
            await backend.PutDataAsync("schedule", schedule);
            await PlayerHost.WaitUntil(() => Streams(player, EveningLounge).Count == 0 && Streams(player, MorningAcoustic).Count >= 2,
                TimeSpan.FromSeconds(20), "both zones on Morning Acoustic");
            await PlayerHost.WaitUntil(async () => (await backend.RecordsAsync("delivery-reports"))
                .SelectMany(r => r!["body"]!["signals"]!.AsArray()).Any(s => s!["kind"]!.GetValue<string>() == "schedule"
                    && s["scopeId"]!.GetValue<string>() == Terrace.ToString() && s["revision"]!.GetValue<long>() == 2
                    && s["stage"]!.GetValue<string>() == "applied"), TimeSpan.FromSeconds(10), "the new schedule reported applied");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task Data_changes_the_stand_in_signals_reach_the_players_state_and_are_reported_applied()
    {
        await using var backend = await BackendHost.StartAsync();
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            var sync = player.Get<ISyncService>();
            await PlayerHost.WaitUntil(async () => (await backend.RecordsAsync("delivery-reports")).Any(r => r!["body"]!["signals"]!.AsArray()
                .Any(s => s!["kind"]!.GetValue<string>() == "hours")), TimeSpan.FromSeconds(20), "the first sync reported");
            var data = (await backend.Admin.GetFromJsonAsync<JsonObject>("/admin/data"))!;

            // names
            var organization = data["organization"]!.DeepClone().AsObject();
            organization["name"] = "Renamed Organization";
            await backend.PutDataAsync("organization", organization);
            await PlayerHost.WaitUntil(() => player.Get<DeviceNames>().Organization == "Renamed Organization", TimeSpan.FromSeconds(10), "the new name");

            // timezone
            var location = data["location"]!.DeepClone().AsObject();
            location["timeZone"] = "Europe/Istanbul";
            await backend.PutDataAsync("location", location);
            await PlayerHost.WaitUntil(() => player.Get<LocationClock>().TimeZoneId == "Europe/Istanbul", TimeSpan.FromSeconds(10), "the new time zone");

            // hours
            var hours = """{"mon":{"open":"08:00","close":"20:00"}}""";
            await backend.PutDataAsync("workingHours", JsonValue.Create(hours));
            await PlayerHost.WaitUntil(() => sync.State.WorkingHoursJson?.Contains("08:00") == true, TimeSpan.FromSeconds(10), "the new hours");

            // zone schedule
            var schedule = data["schedule"]!.DeepClone().AsArray();
            schedule[0]!["playlistId"] = EveningLoungeId.ToString();
            await backend.PutDataAsync("schedule", schedule);
            await PlayerHost.WaitUntil(() => sync.State.Schedules.TryGetValue(MainFloor, out var blocks)
                && blocks.Any(b => b.PlaylistId == EveningLoungeId), TimeSpan.FromSeconds(10), "the new schedule");

            // zone announcements
            var announcements = data["announcements"]!.DeepClone().AsArray();
            announcements[0]!["name"] = "Renamed announcement";
            await backend.PutDataAsync("announcements", announcements);
            await PlayerHost.WaitUntil(() => sync.State.Announcements.Any(a => a.Name == "Renamed announcement"), TimeSpan.FromSeconds(10), "the new announcement");

            // prayer times
            var adhan = data["adhan"]!.DeepClone().AsObject();
            var enabled = adhan["enabled"]!.GetValue<bool>();
            adhan["enabled"] = !enabled;
            await backend.PutDataAsync("adhan", adhan);
            await PlayerHost.WaitUntil(() => sync.State.AdhanEnabled == !enabled, TimeSpan.FromSeconds(10), "the new prayer settings");

            // zone config: the list (a renamed zone) and a zone's state
            var zones = data["zones"]!.DeepClone().AsArray();
            zones[1]!["name"] = "Garden";
            await backend.PutDataAsync("zones", zones);
            await PlayerHost.WaitUntil(() => sync.State.Zones.TryGetValue(Terrace, out var z) && z.Name == "Garden", TimeSpan.FromSeconds(10), "the renamed zone");
            using (var put = await backend.Admin.PutAsJsonAsync($"/admin/zones/{Terrace}/state", new { paused = true })) put.EnsureSuccessStatusCode();
            await PlayerHost.WaitUntil(() => player.Get<ZoneStateStore>().Get(Terrace).Paused, TimeSpan.FromSeconds(10), "the zone paused");

            // control policy
            using (var put = await backend.Admin.PutAsJsonAsync("/admin/policy", new { mode = "on_site" })) put.EnsureSuccessStatusCode();
            await PlayerHost.WaitUntil(() => player.Get<ControlPolicyState>().Policy.Mode == "on_site", TimeSpan.FromSeconds(10), "the on-site policy");

            // Each changed revision is reported applied.
            var kinds = new[] { "timezone", "hours", "schedule", "announcement", "prayer_times", "zones" };
            await PlayerHost.WaitUntil(async () =>
            {
                var applied = (await backend.RecordsAsync("delivery-reports")).SelectMany(r => r!["body"]!["signals"]!.AsArray())
                    .Where(s => s!["stage"]!.GetValue<string>() == "applied" && s["revision"]!.GetValue<long>() >= 2)
                    .Select(s => s!["kind"]!.GetValue<string>()).ToHashSet();
                return kinds.All(applied.Contains);
            }, TimeSpan.FromSeconds(15), "every new revision reported applied");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }
}
