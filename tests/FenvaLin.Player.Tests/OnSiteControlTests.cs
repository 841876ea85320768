using System.Globalization;
using System.Net.Http.Json;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Tests.Support;
using static FenvaLin.Player.Tests.Support.StandInData;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Avalonia.Headless.XUnit;
using Un4seen.Bass;
using static FenvaLin.Player.Tests.Support.OnSiteControlSupport;

namespace FenvaLin.Player.Tests;

/// <summary>
/// The on-site controls, through the <see cref="OnSiteControlViewModel"/> the shell
/// resolves, against the backend stand-in.
/// </summary>
public class OnSiteControlTests
{
    private static string Format(string format, object arg) => string.Format(CultureInfo.CurrentCulture, format, arg);

    /// <summary>The stream the audio stand-in plays for the zone's current track, if any.</summary>
    private static BassStandInChannel? StreamOf(PairedPlayer player, Guid zoneId) =>
        player.Get<IAudioEngine>().GetPlaybackInfo(zoneId)?.TrackId is { } id
            ? BassStandIn.Channels().FirstOrDefault(c => c.Kind == "stream" && c.File is { } f
                && f.StartsWith(player.Folder, StringComparison.Ordinal) && Path.GetFileName(f) == id.ToString())
            : null;

    /// <summary>How many of this player's streams are playing now.</summary>
    private static int Playing(PairedPlayer player) => PlaybackSupport.Playing(player.Host).Count;

    /// <summary>The shell's view model over the player's zones, opened with the PIN when one is given.</summary>
    private static async Task<OnSiteControlViewModel> OpenControlsAsync(PairedPlayer player, string? pin = null)
    {
        var vm = player.Get<OnSiteControlViewModel>();
        await PlayerHost.WaitUntil(() => vm.IsAvailable && vm.HasPin == (pin is not null), what: "the on-site policy");
        vm.RefreshZones();
        if (pin is not null)
        {
            vm.RequestUnlock();
            vm.PinEntry = pin;
            vm.Unlock();
        }
        Assert.True(vm.CanControl);
        return vm;
    }

    [AvaloniaFact]
    public async Task Site_pin_opens_the_lock_and_wrong_pins_count_down_to_the_lockout()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", "4321");
        await using var player = await PairedPlayerAsync(backend);
        var vm = player.Get<OnSiteControlViewModel>();
        await PlayerHost.WaitUntil(() => vm.IsAvailable && vm.HasPin, what: "the on-site policy with its PIN");
        vm.RefreshZones();
        var row = vm.RowFor(MainFloor)!;
        var zones = player.Get<ZoneStateStore>();

        // Locked: a press on the zone changes nothing.
        Assert.True(vm.IsLocked);
        Assert.False(row.CanControl);
        row.TogglePlayPause();
        Assert.False(zones.Get(MainFloor).Paused);

        // The header lock opens the PIN gate; a wrong PIN says how many tries are left.
        vm.ToggleLock();
        Assert.True(vm.IsPinGateVisible);
        vm.PinEntry = "1111";
        vm.Unlock();
        Assert.Equal(Format(vm.L.PinWrongFormat, 4), vm.PinGateError);
        Assert.True(vm.IsLocked);

        // The site PIN opens it (and clears the count).
        vm.PinEntry = "4321";
        vm.Unlock();
        Assert.True(vm.CanControl);
        Assert.True(row.CanControl);
        Assert.False(vm.IsPinGateVisible);

        // Leaving the tab locks again.
        vm.Lock();
        Assert.True(vm.IsLocked);

        vm.RequestUnlock();
        for (var left = 4; left >= 1; left--)
        {
            vm.PinEntry = "9999";
            vm.Unlock();
            Assert.Equal(Format(vm.L.PinWrongFormat, left), vm.PinGateError);
        }

        // The fifth wrong PIN locks entry for a minute; even the right PIN is refused then.
        vm.PinEntry = "9999";
        vm.Unlock();
        Assert.True(vm.IsPinEntryLocked);
        Assert.False(vm.CanEnterPin);
        Assert.Equal(Format(vm.L.PinLockedFormat, "1 min"), vm.PinGateError);
        vm.PinEntry = "4321";
        vm.Unlock();
        Assert.True(vm.IsLocked);
    }

    [AvaloniaFact]
    public async Task Pausing_a_zone_pauses_its_stream_and_writes_the_zone_state_to_the_server()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        await backend.SetPolicyAsync("on_site", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);
        BassStandInChannel? Stream() => StreamOf(player, MainFloor);
        await PlayerHost.WaitUntil(() => Stream()?.State == "playing" && StreamOf(player, Terrace)?.State == "playing",
            what: "both zones playing");

        vm.RowFor(MainFloor)!.TogglePlayPause();
        await PlayerHost.WaitUntil(() => Stream()?.State == "paused", what: "Main Floor's stream paused");
        await PlayerHost.WaitUntil(async () => (await backend.ZoneWritesAsync(MainFloor)).Any(b => (bool?)b["paused"]?["value"] == true),
            what: "the pause written to the server");
        Assert.Equal("playing", StreamOf(player, Terrace)?.State);

        vm.RowFor(MainFloor)!.TogglePlayPause();
        await PlayerHost.WaitUntil(() => Stream()?.State == "playing", what: "Main Floor playing again");
        await PlayerHost.WaitUntil(async () => (await backend.ZoneWritesAsync(MainFloor)).LastOrDefault()?["paused"]?["value"]?.GetValue<bool>() == false,
            what: "the resume written to the server");
    }

    [AvaloniaFact]
    public async Task Next_and_previous_step_the_track_and_report_the_change_to_the_server()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        await backend.SetPolicyAsync("on_site", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);
        // The Now Playing page's view model feeds the rows what plays, once a second.
        using var home = ActivatorUtilities.CreateInstance<HomeViewModel>(player.Services);
        var row = vm.RowFor(MainFloor)!;
        // Each finished download reloads the playing list; step once all are in and playback settled.
        await PlayerHost.WaitUntil(async () =>
        {
            using var scope = player.Services.CreateScope();
            var tracks = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().CachedTracks.ToListAsync();
            return tracks.Count == 7 && tracks.All(t => t.DownloadStatus == DownloadStatus.Downloaded);
        }, what: "all tracks downloaded");
        await PlayerHost.WaitUntil(() => row.IsStepEnabled && Playing(player) == 2 && StreamOf(player, MainFloor) is { State: "playing", PositionSec: > 1 },
            what: "both zones playing, Main Floor's steps open");
        var first = player.Get<IAudioEngine>().GetPlaybackInfo(MainFloor)!.TrackId;

        await row.StepNext();
        await PlayerHost.WaitUntil(() => !row.IsStepping, what: "the step to land");
        var second = player.Get<IAudioEngine>().GetPlaybackInfo(MainFloor)!.TrackId;
        Assert.NotEqual(first, second);
        Assert.False(row.HasStepFailure);
        // The old track fades out first; a step during the fade is refused as busy.
        await PlayerHost.WaitUntil(() => Playing(player) == 2, what: "the crossfade over");

        await row.StepPrevious();
        await PlayerHost.WaitUntil(() => !row.IsStepping, what: "the step back to land");
        Assert.Equal(first, player.Get<IAudioEngine>().GetPlaybackInfo(MainFloor)!.TrackId);
        Assert.Equal("playing", StreamOf(player, MainFloor)?.State);

        await PlayerHost.WaitUntil(async () =>
        {
            var sent = (await backend.RecordsAsync("track-changes")).SelectMany(r => r!["body"]!["records"]!.AsArray()).ToList();
            return sent.Any(c => (string?)c!["action"] == "next" && (string?)c["fromTrackId"] == first.ToString() && (string?)c["toTrackId"] == second.ToString())
                && sent.Any(c => (string?)c!["action"] == "previous" && (string?)c["fromTrackId"] == second.ToString() && (string?)c["toTrackId"] == first.ToString());
        }, what: "both steps reported to the server");
    }

    [AvaloniaFact]
    public async Task Volume_settles_before_it_is_written_and_mute_writes_the_zone_state()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);
        var row = vm.RowFor(Terrace)!;
        var zones = player.Get<ZoneStateStore>();

        // A slider drag: only the value it rests on is written, after the settle time.
        row.Volume = 50;
        row.Volume = 35;
        Assert.True(row.HasPendingVolume);
        Assert.NotEqual(35, zones.Get(Terrace).Volume);
        await PlayerHost.WaitUntil(() => zones.Get(Terrace).Volume == 35, what: "the volume committed");
        Assert.Equal("35%", row.VolumeLabel);

        row.IsMuted = true;
        Assert.True(zones.Get(Terrace).Muted);
        await PlayerHost.WaitUntil(async () =>
        {
            var writes = await backend.ZoneWritesAsync(Terrace);
            return writes.Any(b => (int?)b["volume"]?["value"] == 35) && writes.Any(b => (bool?)b["muted"]?["value"] == true)
                && !player.Get<ControlSyncService>().HasPending;
        }, what: "volume and mute written to the server");
        Assert.DoesNotContain(await backend.ZoneWritesAsync(Terrace), b => (int?)b["volume"]?["value"] == 50);
    }

    [AvaloniaFact]
    public async Task Announcement_mute_works_only_while_the_policy_shows_it()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", null, announcementMuteVisible: false);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);
        var zones = player.Get<ZoneStateStore>();

        Assert.False(vm.RowFor(MainFloor)!.IsAnnouncementMuteVisible);
        vm.RowFor(MainFloor)!.IsAnnouncementsMuted = true;
        Assert.False(zones.Get(MainFloor).AnnouncementsMuted);

        // The panel shows the switch: the push reaches the screen and the press goes through.
        await backend.SetPolicyAsync("on_site", null, announcementMuteVisible: true);
        await PlayerHost.WaitUntil(() => vm.RowFor(MainFloor)!.IsAnnouncementMuteVisible, what: "the switch shown");
        vm.RowFor(MainFloor)!.IsAnnouncementsMuted = false;
        vm.RowFor(MainFloor)!.IsAnnouncementsMuted = true;
        Assert.True(zones.Get(MainFloor).AnnouncementsMuted);
        await PlayerHost.WaitUntil(async () => (await backend.ZoneWritesAsync(MainFloor)).LastOrDefault()?["announcementsMuted"]?["value"]?.GetValue<bool>() == true,
            what: "the announcement mute written to the server");
    }

    [AvaloniaFact]
    public async Task Pin_is_changed_and_removed_at_the_server_from_the_device()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", "4321");
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player, "4321");
        var policy = player.Get<ControlPolicyState>();

        vm.BeginChangePin();
        Assert.True(vm.IsCurrentPinVisible && vm.IsNewPinVisible);
        (vm.CurrentPinEntry, vm.NewPinEntry, vm.RepeatPinEntry) = ("1111", "2468", "2468");
        vm.SavePinForm();
        Assert.Equal(vm.L.CurrentPinWrong, vm.PinFormError);
        (vm.CurrentPinEntry, vm.NewPinEntry, vm.RepeatPinEntry) = ("4321", "24a8", "24a8");
        vm.SavePinForm();
        Assert.Equal(vm.L.PinInvalid, vm.PinFormError);
        (vm.CurrentPinEntry, vm.NewPinEntry, vm.RepeatPinEntry) = ("4321", "2468", "2469");
        vm.SavePinForm();
        Assert.Equal(vm.L.PinMismatch, vm.PinFormError);
        Assert.False(policy.HasPending);

        (vm.CurrentPinEntry, vm.NewPinEntry, vm.RepeatPinEntry) = ("4321", "2468", "2468");
        vm.SavePinForm();
        Assert.Equal(vm.L.PinSaved, vm.PinMessage);
        Assert.False(vm.IsPinFormOpen);
        Assert.True(vm.CanControl);
        await PlayerHost.WaitUntil(async () => (await backend.ControlOpsAsync()).Contains("pin") && !policy.HasPending,
            what: "the PIN change taken by the server");

        // The next lock asks for the new PIN.
        vm.Lock();
        vm.RequestUnlock();
        vm.PinEntry = "4321";
        vm.Unlock();
        Assert.True(vm.IsLocked);
        vm.PinEntry = "2468";
        vm.Unlock();
        Assert.True(vm.CanControl);

        // Removing it takes the current PIN; the server checks it against the PIN it now holds.
        vm.BeginRemovePin();
        Assert.False(vm.IsNewPinVisible);
        vm.CurrentPinEntry = "2468";
        vm.SavePinForm();
        Assert.Equal(vm.L.PinRemoved, vm.PinMessage);
        await PlayerHost.WaitUntil(async () => (await backend.ControlOpsAsync()).Contains("pin-remove") && !policy.HasPending,
            what: "the PIN removal taken by the server");
        Assert.False(vm.HasPin);
        Assert.Null(policy.Policy.PinHash);
    }

    [AvaloniaFact]
    public async Task Switching_to_central_asks_for_the_pin_and_hands_control_back()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", "4321");
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player, "4321");

        vm.BeginLowerMode();
        Assert.True(vm.IsConfirmOpen && vm.IsConfirmPinVisible);
        vm.ConfirmPinEntry = "0000";
        await vm.ConfirmAsync();
        Assert.Equal(Format(vm.L.PinWrongFormat, 4), vm.ConfirmError);
        Assert.True(vm.IsAvailable);

        vm.ConfirmPinEntry = "4321";
        await vm.ConfirmAsync();
        await PlayerHost.WaitUntil(() => vm.IsCentral && !vm.IsConfirmOpen, what: "control handed back");
        Assert.False(vm.CanControl);
        await PlayerHost.WaitUntil(async () => (await backend.ControlOpsAsync()).Contains("mode")
            && !player.Get<ControlPolicyState>().HasPending, what: "the mode change taken by the server");
        Assert.False(player.Get<ControlPolicyState>().Policy.IsOnSite);
    }

    [AvaloniaFact]
    public async Task Refresh_and_full_reset_from_the_device_report_their_result()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);

        vm.BeginRefresh();
        await vm.ConfirmAsync();
        await PlayerHost.WaitUntil(() => vm.DeviceMessage == vm.L.RefreshDone && vm.IsIdle, what: "the refresh done");
        Assert.False(vm.IsDeviceMessageError);

        vm.BeginFullReset();
        Assert.True(vm.HasConfirmWarning);
        await vm.ConfirmAsync();
        await PlayerHost.WaitUntil(() => vm.DeviceMessage == vm.L.FullResetDone && vm.IsIdle, what: "the full reset done");

        // Offline, the reset is refused and says so.
        await player.Get<IMqttService>().DisconnectAsync();
        vm.BeginRefresh();
        await vm.ConfirmAsync();
        await PlayerHost.WaitUntil(() => vm.DeviceMessage == vm.L.ResetOffline, what: "the offline answer");
        Assert.True(vm.IsDeviceMessageError);
    }

    [AvaloniaFact]
    public async Task Unpair_from_the_device_returns_to_pairing_only_when_the_server_took_it()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);
        var unpaired = false;
        player.Get<PlayerLifecycleService>().UnpairRequested += () => unpaired = true;

        vm.BeginUnpair();
        await vm.ConfirmAsync();
        await PlayerHost.WaitUntil(() => unpaired, what: "the swap to the pairing page");
        Assert.Contains("unpair", await backend.ControlOpsAsync());
        Assert.False(await player.Get<IPairingService>().IsPairedAsync());
    }

    [AvaloniaFact]
    public async Task Unpair_without_the_server_leaves_the_device_paired()
    {
        var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = await OpenControlsAsync(player);
        var unpaired = false;
        player.Get<PlayerLifecycleService>().UnpairRequested += () => unpaired = true;
        await backend.DisposeAsync();

        vm.BeginUnpair();
        await vm.ConfirmAsync();
        await PlayerHost.WaitUntil(() => vm.DeviceMessage == vm.L.UnpairOffline, what: "the offline answer");
        Assert.False(unpaired);
        Assert.True(await player.Get<IPairingService>().IsPairedAsync());
    }

    [AvaloniaFact]
    public async Task Panel_changes_reach_the_screen_and_the_applied_version_is_reported()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("central", null);
        await using var player = await PairedPlayerAsync(backend);
        var vm = player.Get<OnSiteControlViewModel>();
        vm.RefreshZones();
        Assert.True(vm.IsCentral);

        // The panel hands the site control: the push turns the controls on and the player
        // reports the version it applied.
        await backend.SetPolicyAsync("on_site", null);
        await PlayerHost.WaitUntil(() => vm.CanControl, what: "the on-site controls");
        var version = player.Get<ControlPolicyState>().ServerVersion;
        await PlayerHost.WaitUntil(async () => (await backend.RecordsAsync("control"))
            .Any(r => (string?)r!["body"]!["op"] == "applied-version" && (string?)r["body"]!["version"] == version),
            what: "the applied version reported");

        // The panel pauses a zone: the row follows.
        using (var response = await backend.Admin.PutAsJsonAsync($"/admin/zones/{Terrace}/state", new { paused = true }))
            response.EnsureSuccessStatusCode();
        await PlayerHost.WaitUntil(() => vm.RowFor(Terrace)!.IsPaused, what: "the panel's pause on the row");
    }

    [Fact]
    public async Task Idle_controls_lock_again_after_five_minutes_without_a_press()
    {
        await using var backend = await BackendHost.StartAsync();
        await backend.SetPolicyAsync("on_site", "4321");
        await using var player = await PairedPlayerAsync(backend);
        var clock = new ManualClock(DateTimeOffset.UtcNow);
        // Built as the shell's registration builds it, on a clock the test moves.
        using var vm = ActivatorUtilities.CreateInstance<OnSiteControlViewModel>(player.Services,
            (Func<IReadOnlyList<ControlZone>>)(() => [new ControlZone(MainFloor, "Main Floor", 80)]),
            (Action<Action>)(a => a()), (TimeProvider)clock);
        await PlayerHost.WaitUntil(() => vm.HasPin, what: "the PIN");

        vm.RequestUnlock();
        vm.PinEntry = "4321";
        vm.Unlock();
        Assert.True(vm.CanControl);

        clock.Advance(TimeSpan.FromMinutes(4));
        vm.Touch();
        clock.Advance(TimeSpan.FromMinutes(4));
        vm.Tick();
        Assert.True(vm.CanControl);

        clock.Advance(TimeSpan.FromMinutes(1));
        vm.Tick();
        Assert.True(vm.IsLocked);
    }

    [Fact]
    public void Pin_lockout_escalates_resets_on_success_and_survives_a_restart()
    {
        var file = Path.Combine(TestEnvironment.NewFolder("lockout"), PinLockout.FileName);
        var clock = new ManualClock(DateTimeOffset.UtcNow);
        var lockout = new PinLockout(clock, file, NullLogger<PinLockout>.Instance);

        TimeSpan LockAfterFiveWrong()
        {
            for (var i = 0; i < PinLockout.AttemptsPerLock - 1; i++) Assert.Null(lockout.RecordFailure());
            var until = lockout.RecordFailure();
            Assert.NotNull(until);
            Assert.Equal(PinLockout.AttemptsPerLock, lockout.AttemptsLeft);
            var length = until.Value - clock.GetUtcNow();
            clock.Advance(length + TimeSpan.FromSeconds(1));
            Assert.Null(lockout.LockedUntil);
            return length;
        }

        Assert.Equal(TimeSpan.FromMinutes(1), LockAfterFiveWrong());
        Assert.Equal(TimeSpan.FromMinutes(5), LockAfterFiveWrong());
        Assert.Equal(TimeSpan.FromMinutes(15), LockAfterFiveWrong());
        Assert.Equal(TimeSpan.FromMinutes(15), LockAfterFiveWrong());

        // A right PIN starts over at one minute.
        lockout.RecordSuccess();
        Assert.Equal(TimeSpan.FromMinutes(1), LockAfterFiveWrong());

        // A restart keeps both the wrong tries and a running lock.
        lockout.RecordFailure();
        lockout.RecordFailure();
        Assert.Equal(3, new PinLockout(clock, file, NullLogger<PinLockout>.Instance).AttemptsLeft);
        lockout.RecordFailure();
        lockout.RecordFailure();
        var until = lockout.RecordFailure();
        Assert.Equal(until, new PinLockout(clock, file, NullLogger<PinLockout>.Instance).LockedUntil);
    }

    [Fact]
    public async Task Flush_goes_zones_then_policy_then_version_then_track_changes_and_keeps_what_was_not_delivered()
    {
        var clock = new ManualClock(DateTimeOffset.UtcNow);
        var zones = new ZoneStateStore(clock, null, NullLogger<ZoneStateStore>.Instance);
        var policy = new ControlPolicyState(null, NullLogger<ControlPolicyState>.Instance);
        var changes = new TrackChangeQueue(clock, null, NullLogger<TrackChangeQueue>.Instance);
        Guid zoneA = Guid.NewGuid(), zoneB = Guid.NewGuid();
        policy.ApplyServer(new ControlPolicy("on_site", false, "h1", "7"));
        zones.ChangeOnDevice(zoneA, new ZoneStateChange(Paused: true));
        zones.ChangeOnDevice(zoneB, new ZoneStateChange(Volume: 40));
        policy.Enqueue(new SetPinOp("1111", "2222", "h2"));
        policy.Enqueue(new LowerModeOp("7"));
        for (var i = 0; i < 250; i++) changes.Add(zoneA, new TrackChangeResult(TrackChangeOutcome.Changed, TrackStep.Next));
        var api = new ScriptedControlApi();
        var sync = new ControlSyncService(api, policy, zones, NullLogger<ControlSyncService>.Instance, changes);

        // Server unreachable: the first write stops the round and nothing is lost.
        api.ZoneAnswer = _ => ControlCallOutcome.Unavailable;
        Assert.False(await sync.FlushAsync());
        Assert.Equal(["zone " + zoneA], api.Calls);
        Assert.True(zones.HasPending && policy.HasPending && changes.HasPending);

        // Back: a refused zone write and a refused PIN change are dropped, the rest delivered in
        // order, the policy read once after the refusal, the version reported and the track
        // changes sent in batches of 100.
        api.Calls.Clear();
        api.ZoneAnswer = w => w.ZoneId == zoneA ? ControlCallOutcome.Refused : ControlCallOutcome.Ok;
        api.PolicyAnswer = op => op is SetPinOp ? ControlCallOutcome.Refused : ControlCallOutcome.Ok;
        Assert.True(await sync.FlushAsync());
        Assert.Equal(["zone " + zoneA, "zone " + zoneB, "SetPinOp", "LowerModeOp", "policy", "version 8", "track 100", "track 100", "track 50"], api.Calls);
        Assert.False(sync.HasPending);
        Assert.Equal(40, zones.Get(zoneB).Volume);
        Assert.Equal(new ControlPolicy("central", false, "h1", "8"), policy.Policy);

        // Nothing left: the next round calls nothing, not even the version again.
        api.Calls.Clear();
        Assert.True(await sync.FlushAsync());
        Assert.Empty(api.Calls);
    }

    /// <summary>The control API with answers the test scripts, recording each call.</summary>
    private sealed class ScriptedControlApi() : DeviceControlApi(null!, null!, NullLogger<DeviceControlApi>.Instance)
    {
        public List<string> Calls { get; } = [];
        public Func<PendingZoneWrite, ControlCallOutcome> ZoneAnswer { get; set; } = _ => ControlCallOutcome.Ok;
        public Func<PendingPolicyOp, ControlCallOutcome> PolicyAnswer { get; set; } = _ => ControlCallOutcome.Ok;
        private ControlPolicy _server = new("on_site", false, "h1", "7");

        public override Task<ControlCallResult<ServerZoneState>> WriteZoneStateAsync(PendingZoneWrite write, CancellationToken ct = default)
        {
            Calls.Add("zone " + write.ZoneId);
            var outcome = ZoneAnswer(write);
            return Task.FromResult(new ControlCallResult<ServerZoneState>(outcome,
                outcome == ControlCallOutcome.Ok ? new ServerZoneState(false, write.Volume?.Value ?? 80, false, false) : null));
        }

        public override Task<ControlCallResult<ControlPolicy>> SetPinAsync(string? currentPin, string newPin, CancellationToken ct = default) =>
            Policy(new SetPinOp(currentPin, newPin, ""), p => p with { PinHash = "h2" });

        public override Task<ControlCallResult<ControlPolicy>> LowerModeAsync(string policyVersion, CancellationToken ct = default) =>
            Policy(new LowerModeOp(policyVersion), p => p with { Mode = "central" });

        private Task<ControlCallResult<ControlPolicy>> Policy(PendingPolicyOp op, Func<ControlPolicy, ControlPolicy> apply)
        {
            Calls.Add(op.GetType().Name);
            var outcome = PolicyAnswer(op);
            if (outcome == ControlCallOutcome.Ok) _server = apply(_server) with { Version = (int.Parse(_server.Version!) + 1).ToString() };
            return Task.FromResult(new ControlCallResult<ControlPolicy>(outcome, outcome == ControlCallOutcome.Ok ? _server : null));
        }

        public override Task<ControlCallResult<ControlPolicy>> GetPolicyAsync(CancellationToken ct = default)
        {
            Calls.Add("policy");
            return Task.FromResult(new ControlCallResult<ControlPolicy>(ControlCallOutcome.Ok, _server));
        }

        public override Task<ControlCallResult<bool>> ReportAppliedVersionAsync(string version, CancellationToken ct = default)
        {
            Calls.Add("version " + version);
            return Task.FromResult(new ControlCallResult<bool>(ControlCallOutcome.Ok, true));
        }

        public override Task<ControlCallResult<TrackChangeAnswer>> ReportTrackChangesAsync(IReadOnlyList<PendingTrackChange> changes, CancellationToken ct = default)
        {
            Calls.Add("track " + changes.Count);
            return Task.FromResult(new ControlCallResult<TrackChangeAnswer>(ControlCallOutcome.Ok,
                new TrackChangeAnswer([.. changes.Select(c => c.Id)], [])));
        }
    }

    /// <summary>A clock the test moves by hand.</summary>
    private sealed class ManualClock(DateTimeOffset now) : TimeProvider
    {
        private DateTimeOffset _now = now;
        public override DateTimeOffset GetUtcNow() => _now;
        public void Advance(TimeSpan by) => _now += by;
    }
}
