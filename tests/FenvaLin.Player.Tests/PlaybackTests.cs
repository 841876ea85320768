using System.Net.Http.Json;
using System.Text.Json.Nodes;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Host.Sync;
using FenvaLin.Player.Tests.Support;
using static FenvaLin.Player.Tests.Support.StandInData;
using Microsoft.Extensions.DependencyInjection;
using Un4seen.Bass;

namespace FenvaLin.Player.Tests;

/// <summary>
/// After pairing the player syncs, downloads and plays each zone's schedule through the
/// audio engine (on the Bass stand-in), with the backend stand-in's answer set paid in test code.
/// </summary>
public class PlaybackTests
{

    private static List<string> PlayingTracks(PlayerHost player, ISet<int>? except = null) =>
        PlaybackSupport.Playing(player).Where(c => except is null || !except.Contains(c.Handle))
            .Select(c => Path.GetFileName(c.File!)).ToList();

    /// <summary>Waits until each of <paramref name="names"/> is in the tracks folder under <paramref name="folder"/>, and gives that folder.</summary>
    private static async Task<string> DownloadedAsync(string folder, IEnumerable<string> names, string what = "downloads")
    {
        // Tracks are stored under data/tracks in the player's folder.
        var tracks = Path.Combine(folder, "data", "tracks");
        // The names are enumerated again on each poll, so a lazy sequence such as a Concat is
        // fine.
        await PlayerHost.WaitUntil(() => names.All(t => File.Exists(Path.Combine(tracks, t))), TimeSpan.FromSeconds(20), what);
        return tracks;
    }

    /// <summary>"HH:mm" on the site's clock, <paramref name="minutes"/> from now.</summary>
    private static string SiteTime(int minutes, string zone = "Europe/Athens") =>
        TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow.AddMinutes(minutes), TimeZoneInfo.FindSystemTimeZoneById(zone)).ToString("HH:mm");

    [Fact]
    public async Task After_pairing_the_player_goes_online_downloads_and_plays_each_zones_schedule()
    {
        // paid: true gives an active subscription; the expired-subscription test passes false.
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            // Online: the broker link is up, the site's clock and names came with the answer.
            Assert.True(player.Get<IMqttService>().IsConnected);
            Assert.Equal("Europe/Athens", player.Get<LocationClock>().TimeZoneId);
            Assert.Equal("Demo Organization", player.Get<DeviceNames>().Organization);

            // Each zone plays a track of its own scheduled playlist, from the data folder.
            await PlayerHost.WaitUntil(() =>
            {
                var files = PlayingTracks(player);
                // Main Floor plays Morning Acoustic and the Terrace plays Evening Lounge, so one
                // track from each list means both zones play.
                return files.Any(MorningAcoustic.Contains) && files.Any(EveningLounge.Contains);
            }, TimeSpan.FromSeconds(20), "both zones playing");
            await DownloadedAsync(player.Folder, MorningAcoustic.Concat(EveningLounge), "every scheduled track downloaded");
            // The directory may not exist yet, and enumerating a missing directory throws. Exists
            // is therefore checked first.
            await PlayerHost.WaitUntil(() => Directory.Exists(Path.Combine(player.Folder, "data", "announcements"))
                && Directory.EnumerateFiles(Path.Combine(player.Folder, "data", "announcements"), "*", SearchOption.AllDirectories).Any(),
                TimeSpan.FromSeconds(20), "the announcement audio downloaded");

            // The backend heard the check-in, the sound devices and the delivery reports.
            await PlayerHost.WaitUntil(async () =>
                (await backend.RecordsAsync("checkin")).Count > 0 && (await backend.RecordsAsync("sound-devices")).Count > 0
                && (await backend.RecordsAsync("delivery-reports")).Count > 0, TimeSpan.FromSeconds(20), "check-in, sound devices and delivery reports");
            // The device event log keeps the start and the sync.
            var events = player.Get<DeviceEventLog>().Snapshot().Select(e => e.Type).ToList();
            Assert.Contains(ActivityEventType.AppStarted, events);
            Assert.Contains(ActivityEventType.ScheduleSync, events);
        }
        finally
        {
            // Stopping in finally shuts the player down even when an assertion failed. The
            // checkout check comes after it because the shutdown sends the checkout.
            await PlaybackSupport.StopAsync(player);
        }
        // The shutdown checked the device out.
        Assert.NotEmpty(await backend.RecordsAsync("checkout"));
    }

    [Fact]
    public async Task When_the_site_clock_passes_a_blocks_end_the_zone_moves_on_to_the_next_block()
    {
        // Main Floor: Morning Acoustic until an hour from now, Evening Lounge from then on; the
        // Terrace has nothing scheduled.
        await using var backend = await BackendHost.StartAsync(paid: true, editData: data =>
        {
            // The first block is cloned twice, so both copies keep its zone.
            var schedule = data["schedule"]!.AsArray();
            var first = schedule[0]!.DeepClone().AsObject();
            // The first block runs from an hour ago to an hour from now on the site clock.
            first["startTime"] = SiteTime(-60); first["endTime"] = SiteTime(60); first["ruleChangeCutsTrack"] = true;
            var next = schedule[0]!.DeepClone().AsObject();
            // The second copy needs its own id. It switches to Evening Lounge from the moment the
            // first block ends, for three hours.
            next["id"] = Guid.NewGuid().ToString(); next["playlistId"] = EveningLoungeId.ToString();
            next["startTime"] = SiteTime(60); next["endTime"] = SiteTime(240); next["ruleChangeCutsTrack"] = true;
            // The whole schedule is replaced, so the Terrace's block is gone.
            data["schedule"] = new JsonArray(first, next);
        });
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "the first block playing");

            // The location moves two hours east: on its clock the first block is over.
            var location = (await backend.Admin.GetFromJsonAsync<JsonObject>("/admin/data"))!["location"]!.DeepClone();
            // For example, with Athens at UTC+2 and 12:00 there, the blocks are 11:00–13:00 and
            // 13:00–16:00. Dubai (UTC+4) reads 14:00, inside the second block only.
            location["timeZone"] = "Asia/Dubai";
            await backend.PutDataAsync("location", location);

            // The player must first take up the new zone; only then is playback checked.
            await PlayerHost.WaitUntil(() => player.Get<LocationClock>().TimeZoneId == "Asia/Dubai", TimeSpan.FromSeconds(10), "the new time zone");
            await PlayerHost.WaitUntil(() =>
            {
                var files = PlayingTracks(player);
                return files.Any(EveningLounge.Contains) && !files.Any(MorningAcoustic.Contains);
            }, TimeSpan.FromSeconds(20), "the next block playing");

            // Three more hours east the last block is over too: the music fades out and the
            // zone's mixer is freed with it.
            var channels = BassStandIn.Channels();
            var mixer = PlaybackSupport.Playing(player).First(c => EveningLounge.Contains(Path.GetFileName(c.File!)));
            while (mixer.Mixer != 0) mixer = channels.First(c => c.Handle == mixer.Mixer);
            // Bangkok (UTC+7) reads 17:00 in the same example, past the last block's 16:00 end.
            location["timeZone"] = "Asia/Bangkok";
            await backend.PutDataAsync("location", location);
            // The 30 s allow for the fade-out before the mixer is freed.
            await PlayerHost.WaitUntil(() => !PlayingTracks(player).Any() && BassStandIn.Channels().All(c => c.Handle != mixer.Handle),
                TimeSpan.FromSeconds(30), "the zone quiet and its mixer freed");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task Outside_working_hours_the_player_stands_by_and_plays_nothing()
    {
        // Open only from two hours from now, every day.
        await using var backend = await BackendHost.StartAsync(paid: true, editData: data =>
        {
            // On the site clock, each day opens two hours from now and closes an hour after that.
            var day = new JsonObject { ["open"] = SiteTime(120), ["close"] = SiteTime(180) };
            var hours = new JsonObject();
            foreach (var d in new[] { "mon", "tue", "wed", "thu", "fri", "sat", "sun" }) hours[d] = day.DeepClone();
            // The hours are stored as a JSON string, not as a nested object.
            data["workingHours"] = hours.ToJsonString();
        });
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            var engine = player.Get<IScheduleEngine>();
            await PlayerHost.WaitUntil(() => engine.IsStandby, TimeSpan.FromSeconds(20), "standby");
            // Waiting for the files means the later silence cannot be due to missing audio.
            await DownloadedAsync(player.Folder, MorningAcoustic);
            // Two schedule ticks with everything on disk: still silent.
            await Task.Delay(TimeSpan.FromSeconds(7));
            Assert.True(engine.IsStandby);
            Assert.Empty(PlayingTracks(player));
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task An_expired_subscription_blocks_playback_once_the_check_in_answers()
    {
        // paid: false makes the check-in report the subscription as expired.
        await using var backend = await BackendHost.StartAsync(paid: false);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            var block = player.Get<PlaybackBlockState>();
            await PlayerHost.WaitUntil(() => block.IsBlocked, TimeSpan.FromSeconds(20), "the block");
            Assert.Equal(PlaybackBlockReason.SubscriptionExpired, block.Reason);
            // With the files on disk and two ticks waited out, only the block can explain the
            // silence.
            await DownloadedAsync(player.Folder, MorningAcoustic);
            await Task.Delay(TimeSpan.FromSeconds(7));
            Assert.Empty(PlayingTracks(player));
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task When_the_broker_comes_back_the_player_reconnects_on_its_own_renewing_a_token_near_its_expiry_first()
    {
        // Tokens good for 45 s are within the minute before expiry from the start, so every
        // connect re-authenticates first; the broker refuses a token once it has expired.
        await using var backend = await BackendHost.StartAsync(tokenLifetime: TimeSpan.FromSeconds(45));
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            var mqtt = player.Get<IMqttService>();
            await PlayerHost.WaitUntil(() => mqtt.IsConnected, TimeSpan.FromSeconds(20), "the broker link");
            // The start's authentication, then the renewal before connecting.
            Assert.True((await backend.RecordsAsync("authenticate")).Count >= 2);
            // The broker runs inside the backend host, so the test can stop and restart it there.
            var broker = backend.Services.GetRequiredService<FenvaLin.Backend.Stub.Broker>();
            await broker.StopAsync();
            await PlayerHost.WaitUntil(() => !mqtt.IsConnected, TimeSpan.FromSeconds(10), "the link to drop");
            // Counts are taken before the restart, so only connects and renewals that follow it
            // count.
            var connects = (await backend.RecordsAsync("mqtt-connect")).Count;
            var renewals = (await backend.RecordsAsync("authenticate")).Count;
            await broker.StartAsync();
            await PlayerHost.WaitUntil(async () => (await backend.RecordsAsync("mqtt-connect")).Count > connects && mqtt.IsConnected,
                TimeSpan.FromSeconds(25), "the player to reconnect");
            Assert.True((await backend.RecordsAsync("authenticate")).Count > renewals, "the token renewed before the reconnect");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task A_zone_whose_output_is_pulled_out_is_held_and_plays_again_when_it_returns()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        // -1 means no output is unplugged. Unplugging sets the device, and the replug resets it,
        // so the finally only replugs when the test fails in between.
        var device = -1;
        try
        {
            var audio = player.Get<IAudioEngine>();
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "Main Floor playing");
            var channels = BassStandIn.Channels();
            var output = PlaybackSupport.Playing(player).First(c => MorningAcoustic.Contains(Path.GetFileName(c.File!)));
            while (output.Mixer != 0) output = channels.First(c => c.Handle == output.Mixer);
            device = output.Device;

            BassStandIn.SetPlugged(device, false);
            // The health check holds the zone, its card reads "device disconnected" and the loss is logged.
            await PlayerHost.WaitUntil(() => audio.IsZoneDeviceDisconnected(MainFloor)
                && player.Get<DeviceEventLog>().Snapshot().Any(e => e is { Type: ActivityEventType.AudioDeviceLost, IsOpen: true } && e.ZoneId == MainFloor),
                TimeSpan.FromSeconds(15), "the zone held on its lost output");
            Assert.DoesNotContain(PlayingTracks(player), MorningAcoustic.Contains);

            BassStandIn.SetPlugged(device, true);
            device = -1;
            // Recovery needs all three: the flag is cleared, Morning Acoustic plays again, and no
            // AudioDeviceLost event is left open.
            await PlayerHost.WaitUntil(() => !audio.IsZoneDeviceDisconnected(MainFloor) && PlayingTracks(player).Any(MorningAcoustic.Contains)
                && !player.Get<DeviceEventLog>().Snapshot().Any(e => e is { Type: ActivityEventType.AudioDeviceLost, IsOpen: true }),
                TimeSpan.FromSeconds(20), "Main Floor playing again on its returned output");
        }
        finally
        {
            if (device >= 0) BassStandIn.SetPlugged(device, true);
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task A_track_that_ends_is_followed_by_the_next_track_of_its_playlist()
    {
        // Morning Acoustic's tracks last 4 s here, so one ends within the test.
        await using var backend = await BackendHost.StartAsync(paid: true, data =>
        {
            foreach (var track in data["playlists"]![0]!["tracks"]!.AsArray()) track!["durationSeconds"] = 4;
        });
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            await DownloadedAsync(player.Folder, MorningAcoustic);
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "Main Floor playing");
            var first = PlayingTracks(player).First(MorningAcoustic.Contains);
            // A track other than the first one shows that the playlist moved on after the 4 s
            // track ended.
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(t => MorningAcoustic.Contains(t) && t != first),
                TimeSpan.FromSeconds(15), "the next track once the first ends");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task After_a_restart_the_zone_resumes_after_its_last_track_and_the_play_log_is_uploaded()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        var folder = player.Folder;
        // Both names are set inside the try and compared after the restart.
        string first, second;
        try
        {
            await DownloadedAsync(folder, MorningAcoustic);
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "Main Floor playing");
            first = PlayingTracks(player).First(MorningAcoustic.Contains);
            // The panel's skip moves on and logs the cut play.
            await backend.PostAsync("/admin/players/all/command", new { action = "skip", @params = new { zone_id = MainFloor } });
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(t => MorningAcoustic.Contains(t) && t != first), TimeSpan.FromSeconds(15), "the next track");
            second = PlayingTracks(player).First(MorningAcoustic.Contains);
            await Task.Delay(500); // the position write is fire-and-forget
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }

        // Handles left from the first run are recorded so the new run's channels can be told
        // apart.
        var before = BassStandIn.Channels().Select(c => c.Handle).ToHashSet();
        // The same folder keeps the pairing, the cache and the saved position; the same backend
        // answers again.
        var again = PlayerHost.Create(backend, folder: folder);
        try
        {
            Assert.True(await again.Get<PlayerLifecycleService>().StartAsync());
            await PlayerHost.WaitUntil(() => PlayingTracks(again, before).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "Main Floor playing again");
            var resumed = PlayingTracks(again, before).First(MorningAcoustic.Contains);
            // The resumed track is neither the first nor the second, which was playing at the
            // stop, so play resumes after it.
            Assert.NotEqual(first, resumed);
            Assert.NotEqual(second, resumed);

            // The skipped play went up with the upload at start.
            await PlayerHost.WaitUntil(async () => (await backend.RecordsAsync("play-logs")).ToJsonString().Contains(first),
                TimeSpan.FromSeconds(15), "the play log uploaded");
        }
        finally
        {
            await PlaybackSupport.StopAsync(again);
        }
    }

    [Fact]
    public async Task Downloads_pause_while_the_disk_is_nearly_full()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        // A limit of long.MaxValue bytes means no disk can ever have enough free space.
        var player = await PlaybackSupport.PairAndStartAsync(backend,
            new Dictionary<string, string?> { ["Player:Download:MinDiskSpaceBytes"] = long.MaxValue.ToString() });
        try
        {
            var progress = player.Get<DownloadProgressBridge>();
            // The music download progress reports the low disk.
            await PlayerHost.WaitUntil(() => progress.Latest("music")?.DiskSpaceLow == true, TimeSpan.FromSeconds(20), "disk space low");
            var tracks = Path.Combine(player.Folder, "data", "tracks");
            // Not a single track file may have been written.
            Assert.False(Directory.Exists(tracks) && Directory.EnumerateFiles(tracks).Any());
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }

    [Fact]
    public async Task A_zone_the_location_drops_goes_quiet_and_files_nothing_needs_are_deleted()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(EveningLounge.Contains), TimeSpan.FromSeconds(20), "Terrace playing");
            var tracks = await DownloadedAsync(player.Folder, EveningLounge);

            var data = (await backend.Admin.GetFromJsonAsync<JsonObject>("/admin/data"))!;
            // Only Main Floor and its blocks are kept, so the location drops the Terrace.
            var zones = new JsonArray(data["zones"]!.AsArray().Where(z => (string?)z!["id"] == MainFloor.ToString()).Select(z => z!.DeepClone()).ToArray());
            var schedule = new JsonArray(data["schedule"]!.AsArray().Where(b => (string?)b!["zoneId"] == MainFloor.ToString()).Select(b => b!.DeepClone()).ToArray());
            await backend.PutDataAsync("schedule", schedule);
            await backend.PutDataAsync("zones", zones);

            await PlayerHost.WaitUntil(() => !PlayingTracks(player).Any(EveningLounge.Contains), TimeSpan.FromSeconds(20), "the Terrace quiet");
            Assert.Contains(PlayingTracks(player), MorningAcoustic.Contains);
            await PlayerHost.WaitUntil(() => !EveningLounge.Any(t => File.Exists(Path.Combine(tracks, t))), TimeSpan.FromSeconds(20), "the Terrace's files deleted");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }
    [Fact]
    public async Task Without_the_backend_a_restarted_player_plays_its_zones_from_the_cache()
    {
        // This is not await using because the backend is disposed before the restart, not at the
        // end of the test.
        var backend = await BackendHost.StartAsync(paid: true);
        string folder;
        try
        {
            var player = await PlaybackSupport.PairAndStartAsync(backend);
            folder = player.Folder;
            try
            {
                await DownloadedAsync(folder, MorningAcoustic.Concat(EveningLounge));
            }
            finally
            {
                await PlaybackSupport.StopAsync(player);
            }
        }
        finally
        {
            await backend.DisposeAsync();
        }

        // The backend is gone, yet both zones play what the cache holds.
        var before = BassStandIn.Channels().Select(c => c.Handle).ToHashSet();
        // No backend is passed, so the restarted player has only its folder to work from.
        var again = PlayerHost.Create(null, folder: folder);
        try
        {
            // Unlike the restart with a backend, the start's result is not asserted here.
            await again.Get<PlayerLifecycleService>().StartAsync();
            await PlayerHost.WaitUntil(() =>
            {
                var files = PlayingTracks(again, before);
                return files.Any(MorningAcoustic.Contains) && files.Any(EveningLounge.Contains);
            }, TimeSpan.FromSeconds(20), "both zones playing offline");
        }
        finally
        {
            await PlaybackSupport.StopAsync(again);
        }
    }

    [Fact]
    public async Task A_broken_cached_track_is_deleted_and_downloaded_again()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            var tracks = await DownloadedAsync(player.Folder, MorningAcoustic);
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "Main Floor playing");
            var playing = PlayingTracks(player).First(MorningAcoustic.Contains);

            // Every other track of the list turns unreadable (a wave header with no audio); the
            // skip runs into them.
            var broken = MorningAcoustic.Where(t => t != playing).ToDictionary(t => Path.Combine(tracks, t), t => new FileInfo(Path.Combine(tracks, t)).Length);
            // A bare RIFF/WAVE header with no audio data makes the file unreadable as a track.
            foreach (var path in broken.Keys) await File.WriteAllTextAsync(path, "RIFF\0\0\0\0WAVEjunk");
            // The skip makes the zone reach the broken files.
            await backend.PostAsync("/admin/players/all/command", new { action = "skip", @params = new { zone_id = MainFloor } });

            // Each broken path back at its original length means it was deleted and downloaded
            // again.
            await PlayerHost.WaitUntil(() => broken.All(b => File.Exists(b.Key) && new FileInfo(b.Key).Length == b.Value),
                TimeSpan.FromSeconds(25), "the broken tracks downloaded again");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }
    [Fact]
    public async Task A_playlist_the_server_marks_unplayable_goes_quiet_while_the_others_play_on()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            await PlayerHost.WaitUntil(() =>
            {
                var files = PlayingTracks(player);
                return files.Any(MorningAcoustic.Contains) && files.Any(EveningLounge.Contains);
            }, TimeSpan.FromSeconds(20), "both zones playing");

            // The ids travel as a JSON array inside a string, and occurred_at is in Unix
            // milliseconds.
            await backend.PostAsync("/admin/players/all/command", new
            {
                action = "unplayable_playlists",
                @params = new { playlist_ids = $"[\"{EveningLoungeId}\"]", occurred_at = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
            });

            await PlayerHost.WaitUntil(() => !PlayingTracks(player).Any(EveningLounge.Contains), TimeSpan.FromSeconds(15), "the Terrace quiet");
            // Only the marked playlist stops; Main Floor plays on.
            Assert.Contains(PlayingTracks(player), MorningAcoustic.Contains);
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }
    [Fact]
    public async Task Sync_now_brings_a_schedule_change_the_player_was_not_told_about()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        var player = await PlaybackSupport.PairAndStartAsync(backend);
        try
        {
            await PlayerHost.WaitUntil(() => PlayingTracks(player).Any(MorningAcoustic.Contains), TimeSpan.FromSeconds(20), "Main Floor playing");
            // Off the broker, the change's signal never reaches the player.
            await player.Get<IMqttService>().DisconnectAsync();
            var schedule = (await backend.Admin.GetFromJsonAsync<JsonObject>("/admin/data"))!["schedule"]!.DeepClone().AsArray();
            var main = schedule.First(b => (string?)b!["zoneId"] == MainFloor.ToString())!;
            main["playlistId"] = EveningLoungeId.ToString();
            // Main Floor moves to Evening Lounge, the Terrace's playlist.
            main["ruleChangeCutsTrack"] = true;
            await backend.PutDataAsync("schedule", schedule);
            // This confirms that the player is still off the broker after the change.
            Assert.False(player.Get<IMqttService>().IsConnected);

            player.Get<PlayerLifecycleService>().RequestSync();
            await PlayerHost.WaitUntil(() =>
            {
                var files = PlayingTracks(player);
                // Two Evening Lounge tracks and no Morning Acoustic track mean that both zones now
                // play the new list.
                return files.Count(EveningLounge.Contains) == 2 && !files.Any(MorningAcoustic.Contains);
            }, TimeSpan.FromSeconds(20), "Main Floor on the new playlist");
        }
        finally
        {
            await PlaybackSupport.StopAsync(player);
        }
    }
}
