/*
 * Tests for pairing, unpairing and device identity, at three levels: a full backend with a player
 * host, a scripted HTTP API, and the pairing-code flow alone on a hand-advanced clock. The
 * scripted API replies through its Answer delegate and records every call in Calls as "METHOD url"
 * with the request body, so the tests count calls by path ending. Timing tests hand the flow a
 * PairingClock, so no real time passes: waits fire only when the test advances the clock, and the
 * timers still waiting can be listed. Each service call runs in its own DI scope, and each player
 * host is disposed asynchronously when its test ends.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Text.Json.Nodes;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Localization;
using FenvaLin.Player.Tests.Support;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;

namespace FenvaLin.Player.Tests;

/// <summary>
/// Pairing, unpairing and the device identity, through the pairing screen's view model,
/// the pairing flow, the player's lifecycle and the backend stand-in.
/// </summary>
public class PairingTests
{
    /// <summary>
    /// The flow's default poll interval. It bounds the wait for pairing to complete after the
    /// operator pairs, and it is the expected delay before a new code is asked for when one arrives
    /// already expired.
    /// </summary>
    private static readonly TimeSpan Poll = PairingCodeFlow.DefaultPollInterval;

    // ── The code on screen, pairing by it, a new code on request ──

    [Fact]
    public async Task New_device_shows_the_code_the_backend_issued_and_pairs_within_a_poll()
    {
        await using var backend = await BackendHost.StartAsync();
        var host = PlayerHost.Create(backend);
        await using var _ = Released(host);
        // ActivatorUtilities fills the constructor from the host's services. The view model asks
        // for its first code by itself, with no call from the test.
        using var vm = ActivatorUtilities.CreateInstance<PairingViewModel>(host.Services);
        var completed = new TaskCompletionSource();
        // TrySetResult rather than SetResult, so a second firing of the event does not throw.
        vm.PairingCompleted += () => completed.TrySetResult();

        await PlayerHost.WaitUntil(() => vm.HasCode, TimeSpan.FromSeconds(15), "a pairing code");
        // Reads the backend's one player record, so the code on screen must be the one the backend
        // issued at registration.
        var issued = await IssuedCodeAsync(backend);
        Assert.Equal(issued, vm.Code);
        // The code is shown in two halves: an issued "ABC123" gives "ABC" and "123".
        Assert.Equal(issued[..3], vm.CodePart1);
        Assert.Equal(issued[3..], vm.CodePart2);
        // A countdown such as "9:59": one or more minute digits, a colon, then two second digits.
        Assert.Matches(@"\b\d+:\d\d\b", vm.ExpiryClock);
        Assert.True(vm.IsReady);

        await backend.PairAsync(issued);
        // Pairing must be noticed within one poll interval, plus five seconds of slack for the
        // test machine.
        await completed.Task.WaitAsync(Poll + TimeSpan.FromSeconds(5));
        Assert.True(vm.IsVerifying);
        Assert.True(await IsPairedAsync(host));
    }

    [Fact]
    public async Task Request_new_code_replaces_the_code_and_the_old_one_stops_pairing()
    {
        await using var backend = await BackendHost.StartAsync();
        var host = PlayerHost.Create(backend);
        await using var _ = Released(host);
        using var vm = ActivatorUtilities.CreateInstance<PairingViewModel>(host.Services);
        // Waiting until no request is still running also ensures the first request has settled
        // before a second one starts.
        await PlayerHost.WaitUntil(() => vm.HasCode && !vm.IsRequesting, TimeSpan.FromSeconds(15), "a pairing code");
        var first = vm.Code;

        await vm.RequestNewCodeAsync();

        Assert.NotEqual(first, vm.Code);
        // The backend still holds a single player record, and it now carries the replacement code.
        Assert.Equal(await IssuedCodeAsync(backend), vm.Code);
        Assert.False(vm.IsRequesting);
        // Pairing by the old code through the admin endpoint gets a 404, so the backend has
        // dropped it.
        using var stale = await backend.Admin.PostAsync("/admin/pair",
            JsonContent(new JsonObject { ["code"] = first }));
        Assert.Equal(HttpStatusCode.NotFound, stale.StatusCode);
    }

    [Fact]
    public async Task Unreachable_backend_leaves_no_code_and_says_it_is_retrying_with_the_new_code_button_shown()
    {
        // The host is created without a backend, so every code request fails.
        var host = PlayerHost.Create(null);
        await using var _ = Released(host);
        using var vm = ActivatorUtilities.CreateInstance<PairingViewModel>(host.Services);

        await PlayerHost.WaitUntil(() => vm.IsFailed, TimeSpan.FromSeconds(15), "the failed request");
        Assert.True(vm.IsRetrying);
        Assert.True(vm.CanShowRenew);
        Assert.False(vm.HasCode);
        // Six dashes stand in the place of the code while there is none.
        Assert.Equal("------", vm.Code);
        // Compared with the current localized text rather than a literal, so the check holds in
        // any language.
        Assert.Equal(host.Get<ILocalizationService>().Current.Player.Pairing.Pairing.CodeUnavailableRetrying, vm.StatusMessage);
    }

    // ── The code renews itself at expiry, failures back off, a network change wakes a retry ──

    [Fact]
    public async Task Code_renews_at_expiry_or_waits_for_the_operator_in_manual_mode()
    {
        // A TimeProvider that moves only when Advance is called. Pending() returns the delays of
        // the waits it still holds.
        var clock = new PairingClock();
        await using var api = await PairingApi.CreateAsync(clock);
        // Codes with their lifetimes in seconds. Each /register takes the next one, and the third
        // lives 0 s, so it arrives already expired.
        var codes = new Queue<(string Code, int Seconds)>([("AAA111", 60), ("BBB222", 60), ("CCC333", 0), ("DDD444", 60)]);
        api.Answer = RegisterThenStatus(codes.Dequeue);
        // No using here. This flow is disposed by hand before the manual-mode checks, so its own
        // timers and calls do not mix with the second flow's.
        var flow = NewFlow(api, clock);
        flow.Start();
        await PlayerHost.WaitUntil(() => flow.Code?.Code == "AAA111", TimeSpan.FromSeconds(5));
        Assert.Equal(PairingCodeStage.Ready, flow.Stage);

        // The code counts down on the device clock; the poll keeps asking meanwhile.
        clock.Advance(TimeSpan.FromSeconds(59));
        // Remaining comes from the device clock: a 60 s lifetime less the 59 s advanced gives 1 s.
        Assert.Equal(TimeSpan.FromSeconds(1), flow.Remaining);
        // Counting down does not register again; only the first code has been asked for.
        Assert.Equal(1, Count(api, "/register"));
        // A second status call shows that the poll went on running during the countdown.
        await PlayerHost.WaitUntil(() => Count(api, "/pairing-status") >= 2, TimeSpan.FromSeconds(5), "the poll");

        // At expiry a new code is asked for by itself.
        clock.Advance(TimeSpan.FromSeconds(1));
        // The last second reaches AAA111's 60 s lifetime, so BBB222 is taken without any request
        // from the test.
        await PlayerHost.WaitUntil(() => flow.Code?.Code == "BBB222" && !flow.IsRequesting, TimeSpan.FromSeconds(5));

        // A code that arrives already expired is not shown, and the next one is asked for a poll
        // interval later, not in a tight loop.
        await flow.RequestNewCodeAsync();
        // CCC333 came back with 0 s, so no code is shown.
        Assert.Null(flow.Code);
        Assert.Equal(PairingCodeStage.Renewing, flow.Stage);
        // Exactly one wait stands, and it lasts one poll interval. That is the proof there is no
        // tight loop.
        Assert.Equal(new[] { Poll }, clock.Pending());
        // Letting that interval pass fires the retry, which takes DDD444.
        clock.Advance(Poll);
        await PlayerHost.WaitUntil(() => flow.Code?.Code == "DDD444", TimeSpan.FromSeconds(5));

        // Manual mode: past expiry the screen says expired, stops polling and asks for nothing.
        codes.Enqueue(("EEE555", 30));
        codes.Enqueue(("FFF666", 30));
        using var manual = NewFlow(api, clock);
        manual.ManualRenewOnExpiry = true;
        // Taken before start, so the count afterwards shows that the manual flow registered
        // exactly once.
        var registers = Count(api, "/register");
        manual.Start();
        await PlayerHost.WaitUntil(() => manual.Code?.Code == "EEE555" && !manual.IsRequesting, TimeSpan.FromSeconds(5));
        flow.Dispose();
        // 31 s passes EEE555's 30 s lifetime.
        clock.Advance(TimeSpan.FromSeconds(31));
        Assert.Equal(PairingCodeStage.Expired, manual.Stage);
        // Nothing is scheduled, neither a poll nor a renewal. The first flow is already disposed,
        // so it adds no waits here.
        Assert.Empty(clock.Pending());
        Assert.Equal(registers + 1, Count(api, "/register"));
        await manual.RequestNewCodeAsync();
        // In manual mode only the operator's request moves the queue on to FFF666.
        Assert.Equal("FFF666", manual.Code?.Code);
    }

    [Fact]
    public async Task Failed_code_requests_back_off_from_5_s_doubling_to_a_minute_and_a_gesture_or_network_change_restarts()
    {
        var clock = new PairingClock();
        await using var api = await PairingApi.CreateAsync(clock);
        // Holds the handler the flow subscribes. The remove delegate sets it back to null, so the
        // test can tell when the flow unsubscribes.
        NetworkAddressChangedEventHandler? wake = null;
        var network = new NetworkChangeSource(h => wake = h, _ => wake = null);
        using var flow = NewFlow(api, clock, network);
        // Without this setting a network change would not wake a retry.
        flow.WakeRetryOnNetworkChange = true;

        flow.Start();
        var waits = new List<TimeSpan>();
        // For each attempt: wait until the nth registration has failed, take the single pending
        // backoff, and advance 1 ms short of it to show there is no early retry. The last
        // millisecond is then advanced on every attempt but the sixth, so the sixth retry is still
        // standing afterwards.
        for (var attempt = 1; attempt <= 6; attempt++)
        {
            await PlayerHost.WaitUntil(() => Count(api, "/register") == attempt && !flow.IsRequesting,
                TimeSpan.FromSeconds(5), $"attempt {attempt}");
            Assert.True(flow.IsRetrying);
            Assert.Equal(PairingCodeStage.Unavailable, flow.Stage);
            waits.Add(Assert.Single(clock.Pending()));
            clock.Advance(waits[^1] - TimeSpan.FromMilliseconds(1));
            Assert.Equal(attempt, Count(api, "/register"));
            if (attempt < 6) clock.Advance(TimeSpan.FromMilliseconds(1));
        }
        // Doubling from 5 s gives 5, 10, 20 and 40; the next step, 80, is capped at 60, and it
        // stays there.
        Assert.Equal(new[] { 5, 10, 20, 40, 60, 60 }.Select(s => TimeSpan.FromSeconds(s)), waits);

        // "New code" starts the ladder again from its first rung.
        await flow.RequestNewCodeAsync();
        // Afterwards a single wait stands, and it is back to 5 s rather than 60.
        Assert.Equal(new[] { TimeSpan.FromSeconds(5) }, clock.Pending());

        // A network change while a retry stands tries at once, without waiting the backoff out.
        api.Answer = RegisterThenStatus(() => ("NET123", 600));
        // Non-null because the flow subscribed when it started retrying.
        Assert.NotNull(wake);
        // Calls the handler as a network address change would. The clock is not advanced, so the
        // code can only come from this wake.
        wake!(null, EventArgs.Empty);
        await PlayerHost.WaitUntil(() => flow.Code?.Code == "NET123", TimeSpan.FromSeconds(5));
        Assert.False(flow.IsRetrying);
        // Once it holds a code, the flow has removed its network handler.
        Assert.Null(wake);
    }

    // ── One identity across restarts, a new one when the backend says it is cloned ──

    [Fact]
    public async Task Restart_keeps_the_device_id_the_player_and_the_pairing()
    {
        await using var backend = await BackendHost.StartAsync();
        // Both hosts use this folder, so the second one opens the storage the first one left
        // behind.
        var folder = TestEnvironment.NewFolder("player");
        string deviceId;
        Guid playerId;
        var first = PlayerHost.Create(backend, folder: folder);
        // The block disposes the first host's services before the restarted host opens the same
        // folder.
        await using (Released(first))
        {
            deviceId = await DeviceIdAsync(first);
            // Pairs through the backend and returns the player id the backend assigned.
            playerId = await first.PairAsync(backend);
        }

        var restarted = PlayerHost.Create(backend, folder: folder);
        await using (Released(restarted))
        {
            Assert.Equal(deviceId, await DeviceIdAsync(restarted));
            // A paired device boots to the shell and goes online without a new code.
            Assert.True(await IsPairedAsync(restarted));
            var lifecycle = restarted.Get<PlayerLifecycleService>();
            // StartAsync returns true once the player has gone online.
            Assert.True(await lifecycle.StartAsync());
            await lifecycle.ShutdownAsync();
        }

        // With the database gone the per-user backup brings the same id back, so the backend
        // knows the device as the same player.
        var reinstalled = PlayerHost.Create(backend);
        await using var _ = Released(reinstalled);
        Assert.Equal(deviceId, await DeviceIdAsync(reinstalled));
        // A fresh registration from the reinstalled host.
        var info = await WithPairing(reinstalled, p => p.RegisterDeviceAsync());
        // The backend answers with the same player id as before the reinstall.
        Assert.Equal(playerId, info!.PlayerId);
        // Every registration the backend recorded, from all three hosts, carried the same device
        // id in its body.
        Assert.All(await backend.RecordsAsync("register"), r => Assert.Equal(deviceId, (string?)r!["body"]!["deviceId"]));
    }

    [Fact]
    public async Task Clone_refusal_replaces_the_identity_and_registers_once_more_and_other_refusals_do_not()
    {
        await using var api = await PairingApi.CreateAsync();
        // The device id held before any refusal. With resolves the service in its own scope and
        // calls it.
        var cloned = await api.With<IDeviceIdentity, string>(d => d.GetDeviceIdAsync());
        var fingerprints = new List<string?>();
        // Records each request's fingerprint header, or null when it is missing. Any body that
        // contains the original id is refused as a clone; any other body registers.
        api.Answer = (req, body) =>
        {
            fingerprints.Add(req.Headers.TryGetValues(DeviceFingerprint.Header, out var v) ? v.Single() : null);
            return body.Contains(cloned)
                ? PairingApi.Json(HttpStatusCode.Conflict, """{"error":{"code":"DEVICE_IDENTITY_CLONED"}}""")
                : Registered(("NEW123", 600));
        };

        // One call: the first registration is refused, the identity is replaced, and the second
        // registration succeeds.
        var info = await api.With<IPairingService, PairingInfo?>(p => p.RegisterDeviceAsync());

        Assert.Equal("NEW123", info?.Code);
        var fresh = await api.With<IDeviceIdentity, string>(d => d.GetDeviceIdAsync());
        Assert.NotEqual(cloned, fresh);
        Assert.Equal(2, Count(api, "/register"));
        // The last registration carried the new id.
        Assert.Contains(fresh, api.Calls[^1].Body);
        // The machine's fingerprint goes with both identities: it is how the backend tells a clone.
        var machine = DeviceFingerprint.DigestOf(new HostFingerprintSource().Read());
        Assert.All(fingerprints, f => Assert.Equal(machine, f));

        // A refusal that repeats for the new identity too ends in no code, after one more try.
        api.Calls.Clear();
        api.Answer = (_, _) => PairingApi.Json(HttpStatusCode.Conflict, """{"error":{"code":"DEVICE_IDENTITY_CLONED"}}""");
        Assert.Null(await api.With<IPairingService, PairingInfo?>(p => p.RegisterDeviceAsync()));
        // The original registration and the one with a replacement id, then no more tries.
        Assert.Equal(2, Count(api, "/register"));

        // A conflict without the clone code, or a bare 409, is no clone: the identity stays.
        foreach (var refusal in new[] { """{"error":{"code":"SOMETHING_ELSE"}}""", "" })
        {
            var before = await api.With<IDeviceIdentity, string>(d => d.GetDeviceIdAsync());
            api.Calls.Clear();
            api.Answer = (_, _) => PairingApi.Json(HttpStatusCode.Conflict, refusal);
            Assert.Null(await api.With<IPairingService, PairingInfo?>(p => p.RegisterDeviceAsync()));
            // One call and no retry: only the clone code triggers a new identity.
            Assert.Equal(1, Count(api, "/register"));
            Assert.Equal(before, await api.With<IDeviceIdentity, string>(d => d.GetDeviceIdAsync()));
        }
    }

    [Fact]
    public async Task Checkin_unpairs_on_three_explicit_rejections_in_a_row_or_a_clone_but_never_on_outages()
    {
        await using var api = await PairingApi.CreateAsync();
        api.Answer = RegisterThenStatus(() => ("ABC123", 600), "Paired");
        await api.With<IPairingService, PairingInfo?>(p => p.RegisterDeviceAsync());
        // The device is paired locally before the checkins begin.
        Assert.True((await api.With<IPairingService, PairingStatusResult?>(p => p.CheckPairingStatusAsync()))!.IsPaired);

        var rejected = PairingApi.Json(HttpStatusCode.NotFound, """{"error":{"code":"PLAYER_NOT_FOUND"}}""");
        var outage = PairingApi.Json(HttpStatusCode.BadGateway, "<html>bad gateway</html>");
        var bareNotFound = PairingApi.Json(HttpStatusCode.NotFound, "");
        // Rejections in a row go 1, 2, reset by the outage, 1, reset by the bare 404, then 1, 2.
        // None of the seven checkins reaches three.
        var answers = new Queue<HttpResponseMessage>([rejected, rejected, outage, rejected, bareNotFound, rejected, rejected]);
        api.Answer = (_, _) => answers.Dequeue();
        var results = new List<string?>();
        for (var i = 0; i < 7; i++)
            results.Add((await api.With<IDeviceCheckinService, CheckinResult?>(c => c.CheckinAsync()))?.PairingStatus);
        // A gateway page and a 404 without a code break the run; the third rejection in a row unpairs.
        Assert.All(results, Assert.Null);
        api.Answer = (_, _) => PairingApi.Json(HttpStatusCode.NotFound, """{"error":{"code":"PLAYER_NOT_FOUND"}}""");
        // This rejection follows the last two, so it is the third in a row and the device unpairs.
        Assert.Equal("Unpaired", (await api.With<IDeviceCheckinService, CheckinResult?>(c => c.CheckinAsync()))?.PairingStatus);
        // The decision depends on the reported status and the local state: "Unpaired" unpairs only
        // a device that is paired locally, and "paired" leads to reconciling.
        Assert.Equal(CheckinAction.Unpair, CheckinDecision.Decide("Unpaired", pairedLocally: true));
        Assert.Equal(CheckinAction.None, CheckinDecision.Decide("Unpaired", pairedLocally: false));
        Assert.Equal(CheckinAction.Reconcile, CheckinDecision.Decide("paired", pairedLocally: true));

        // A clone refusal unpairs at once and hands the device a new identity.
        var before = await api.With<IDeviceIdentity, string>(d => d.GetDeviceIdAsync());
        // One clone refusal is enough; no run of three is needed.
        api.Answer = (_, _) => PairingApi.Json(HttpStatusCode.Conflict, """{"error":{"code":"DEVICE_IDENTITY_CLONED"}}""");
        Assert.Equal("Unpaired", (await api.With<IDeviceCheckinService, CheckinResult?>(c => c.CheckinAsync()))?.PairingStatus);
        Assert.NotEqual(before, await api.With<IDeviceIdentity, string>(d => d.GetDeviceIdAsync()));
    }

    [Fact]
    public async Task Gateway_is_the_registered_devices_own_until_unpaired_and_the_screen_names_any_but_the_shipped_one()
    {
        await using var api = await PairingApi.CreateAsync();
        // Decides which gateway address calls use and records where that address came from.
        var resolver = api.Services.GetRequiredService<IGatewayAddressResolver>();
        const string seed = "http://127.0.0.1:9";
        // Each marker is built with the gateway it treats as the shipped one: the first with the
        // configured seed, the second with a different address.
        var onShipped = new GatewayMarker(resolver, seed);
        var elsewhere = new GatewayMarker(resolver, "http://127.0.0.1:5080");

        // Not registered: the configured seed; named only when it is not the shipped gateway.
        Assert.Equal(GatewayAddressSource.ConfigurationSeed, resolver.Resolve().Source);
        Assert.Null(onShipped.Read());
        // The mark names host and port without the scheme, and it shows only because this shipped
        // gateway is not the seed.
        Assert.Equal(new GatewayMark("127.0.0.1:9", GatewayAddressSource.ConfigurationSeed), elsewhere.Read());

        // Registered: the device keeps the gateway it registered with, and every call goes there.
        api.Answer = RegisterThenStatus(() => ("ABC123", 600));
        await api.With<IPairingService, PairingInfo?>(p => p.RegisterDeviceAsync());
        // Changed after registering, to show that later calls follow whatever gateway is stored.
        await SetStoredGatewayAsync(api, "http://127.0.0.1:7000/");
        await api.With<IPairingService, PairingStatusResult?>(p => p.CheckPairingStatusAsync());
        Assert.StartsWith("GET http://127.0.0.1:7000/api/players/", api.Calls[^1].Call);
        // A latched gateway is named even when the marker treats the seed as shipped.
        Assert.Equal(new GatewayMark("127.0.0.1:7000", GatewayAddressSource.RegisteredDeviceLatch), onShipped.Read());

        // A stored gateway that is no URL falls back to the seed and says so, even on the shipped one.
        await SetStoredGatewayAsync(api, "not a url");
        // An unparseable stored value gives way to the seed, and the source says so.
        Assert.Equal(new Uri(seed), resolver.Resolve().Address);
        Assert.Equal(new GatewayMark("127.0.0.1:9", GatewayAddressSource.CorruptLatchFallback), onShipped.Read());

        // Unpaired: back to the seed.
        LocalPairingReset.ApplyIfRequested(api.Services, [LocalPairingReset.Option], NullLogger.Instance);
        Assert.Equal(GatewayAddressSource.ConfigurationSeed, resolver.Resolve().Source);

        // The seed itself must be an absolute http(s) URL, or start-up stops.
        foreach (var bad in new[] { "", "127.0.0.1:5080", "ftp://127.0.0.1" })
            Assert.Throws<InvalidOperationException>(() => GatewaySeedValidation.EnsureValid(bad));
        // An https address with a port passes without throwing.
        GatewaySeedValidation.EnsureValid("https://127.0.0.1:8443");
    }

    // ── The server ends the pairing; the screen goes back to a new code ──

    [Fact]
    public async Task Unpair_command_from_the_server_tears_down_and_the_pairing_page_shows_a_new_code()
    {
        await using var backend = await BackendHost.StartAsync();
        var host = PlayerHost.Create(backend);
        await using var _ = Released(host);
        // The callback gets the paired player's id and ends the pairing through the admin unpair
        // endpoint.
        await EndedByServerAsync(host, backend, playerId => backend.PostAsync($"/admin/players/{playerId}/unpair"));

        // After the unpair, a new view model asks for a code. The backend then holds a single
        // player record again.
        using var vm = ActivatorUtilities.CreateInstance<PairingViewModel>(host.Services);
        await PlayerHost.WaitUntil(() => vm.HasCode, TimeSpan.FromSeconds(15), "a new pairing code");
        Assert.Equal(await IssuedCodeAsync(backend), vm.Code);
        // Stops the lifecycle that the helper started.
        await host.Get<PlayerLifecycleService>().ShutdownAsync();
    }

    [Fact]
    public async Task Location_deleted_signal_ends_the_pairing()
    {
        await using var backend = await BackendHost.StartAsync();
        var host = PlayerHost.Create(backend);
        await using var _ = Released(host);
        // A config signal whose event is location_deleted, for a random location id.
        await EndedByServerAsync(host, backend, playerId => backend.PostAsync($"/admin/players/{playerId}/signal/config",
            new { @event = "location_deleted", location_id = Guid.NewGuid().ToString() }));
        await host.Get<PlayerLifecycleService>().ShutdownAsync();
    }

    /// <summary>Pairs, goes online, has the server end the pairing, and sees the player unpaired.</summary>
    private static async Task EndedByServerAsync(PlayerHost host, BackendHost backend, Func<Guid, Task> end)
    {
        // The handler is attached before StartAsync, so an unpair raised early in start-up is not
        // missed.
        var playerId = await host.PairAsync(backend);
        var lifecycle = host.Get<PlayerLifecycleService>();
        var unpaired = new TaskCompletionSource();
        lifecycle.UnpairRequested += () => unpaired.TrySetResult();
        Assert.True(await lifecycle.StartAsync());

        await end(playerId);

        // The server's action must reach the player within 15 seconds.
        await unpaired.Task.WaitAsync(TimeSpan.FromSeconds(15));
        Assert.False(await IsPairedAsync(host));
    }

    [Fact]
    public async Task Startup_checkin_answering_unpaired_ends_the_pairing_before_going_online()
    {
        await using var backend = await BackendHost.StartAsync();
        var host = PlayerHost.Create(backend);
        await using var _ = Released(host);
        var playerId = await host.PairAsync(backend);
        // Unpaired on the server while the player was not running.
        await backend.PostAsync($"/admin/players/{playerId}/unpair");
        var lifecycle = host.Get<PlayerLifecycleService>();
        var unpaired = false;
        lifecycle.UnpairRequested += () => unpaired = true;

        // False: the player does not go online.
        Assert.False(await lifecycle.StartAsync());

        // Checked right after StartAsync returns, so the event was raised during start-up.
        Assert.True(unpaired);
        Assert.False(await IsPairedAsync(host));
        // No authentication reached the backend.
        Assert.Empty(await backend.RecordsAsync("authenticate"));
        await lifecycle.ShutdownAsync();
    }

    // ── --reset-pairing (its hand-off exit code is tested in DesktopShellTests) ──

    [Fact]
    public async Task Reset_pairing_option_clears_the_local_pairing_and_keeps_the_device_id()
    {
        await using var backend = await BackendHost.StartAsync();
        var host = PlayerHost.Create(backend);
        await using var _ = Released(host);
        await host.PairAsync(backend);
        var deviceId = await DeviceIdAsync(host);
        // Online once, so a token and the server's names are stored.
        var lifecycle = host.Get<PlayerLifecycleService>();
        Assert.True(await lifecycle.StartAsync());
        await lifecycle.ShutdownAsync();
        // The same instance is checked again after the reset, so the reset clears the names held
        // in memory too.
        var names = host.Get<DeviceNames>();
        Assert.NotNull(names.Organization);

        // Arguments without the reset option leave the pairing alone.
        LocalPairingReset.ApplyIfRequested(host.Services, ["player", "--background"], NullLogger.Instance);
        Assert.True(await IsPairedAsync(host));

        // The mixed-case spelling still counts as the reset option.
        LocalPairingReset.ApplyIfRequested(host.Services, ["player", "--Reset-Pairing"], NullLogger.Instance);
        Assert.False(await IsPairedAsync(host));
        Assert.Equal(deviceId, await DeviceIdAsync(host));
        using (var scope = host.Services.CreateScope())
        {
            // A new scope reads the configuration as it is now stored.
            var config = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().GetConfigAsync();
            Assert.Null(config!.PlayerId);
            Assert.Null(config.JwtToken);
        }
        Assert.Null(names.Organization);
    }

    // ── helpers ──

    /// <summary>The player's services are disposed asynchronously, as the schedule engine needs.</summary>
    private static IAsyncDisposable Released(PlayerHost host) => (IAsyncDisposable)host.Services;

    /// <summary>
    /// The flow gets the scope factory and opens its own scopes. The default network source ignores
    /// subscription, so no network change ever reaches the flow.
    /// </summary>
    private static PairingCodeFlow NewFlow(PairingApi api, TimeProvider clock, NetworkChangeSource? network = null) =>
        new(api.Services.GetRequiredService<IServiceScopeFactory>(), NullLogger.Instance, clock,
            network ?? new NetworkChangeSource(_ => { }, _ => { }));

    /// <summary>Answers a registration with the next code, any other call with the pairing status.</summary>
    private static Func<HttpRequestMessage, string, HttpResponseMessage> RegisterThenStatus(
        Func<(string Code, int Seconds)> next, string status = "Unpaired") =>
        (req, _) => req.RequestUri!.AbsolutePath.EndsWith("/register")
            ? Registered(next())
            : PairingApi.Json(HttpStatusCode.OK, $$$"""{"data":{"pairingStatus":"{{{status}}}"}}""");

    /// <summary>
    /// For ("ABC123", 600) the body is
    /// {"data":{"playerId":"…","code":"ABC123","expiresInSeconds":600}}. The triple-$ raw string
    /// keeps single braces literal, and {{{ }}} interpolates.
    /// </summary>
    private static HttpResponseMessage Registered((string Code, int Seconds) code) =>
        PairingApi.Json(HttpStatusCode.OK,
            $$$"""{"data":{"playerId":"{{{PlayerOfApi}}}","code":"{{{code.Code}}}","expiresInSeconds":{{{code.Seconds}}}}}""");

    /// <summary>
    /// One random id, shared by every scripted registration answer in this test class.
    /// </summary>
    private static readonly Guid PlayerOfApi = Guid.NewGuid();

    private static int Count(PairingApi api, string pathEnd)
    {
        // Counts under a lock on the list, matching on the call's ending: for example, "/register"
        // matches any registration URL.
        lock (api.Calls) return api.Calls.Count(c => c.Call.EndsWith(pathEnd));
    }

    private static async Task SetStoredGatewayAsync(PairingApi api, string url)
    {
        using var scope = api.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
        // Loaded with tracking, so changing GatewayUrl and saving writes it back.
        var config = (await db.GetConfigAsync(track: true))!;
        config.GatewayUrl = url;
        await db.SaveChangesAsync();
    }

    private static async Task<string> IssuedCodeAsync(BackendHost backend)
    {
        var players = (await backend.Admin.GetFromJsonAsync<JsonArray>("/admin/players"))!;
        // Single fails the test unless the backend holds exactly one player.
        return (string)Assert.Single(players)!["code"]!;
    }

    /// <summary>Registers, pairs by the code as the operator would, and takes the answer.</summary>
    private static async Task<T> WithPairing<T>(PlayerHost host, Func<IPairingService, Task<T>> call)
    {
        // Each call gets its own scope, and scoped services are disposed once the awaited call
        // returns.
        using var scope = host.Services.CreateScope();
        return await call(scope.ServiceProvider.GetRequiredService<IPairingService>());
    }

    private static Task<bool> IsPairedAsync(PlayerHost host) => WithPairing(host, p => p.IsPairedAsync());

    private static async Task<string> DeviceIdAsync(PlayerHost host)
    {
        using var scope = host.Services.CreateScope();
        return await scope.ServiceProvider.GetRequiredService<IDeviceIdentity>().GetDeviceIdAsync();
    }

    /// <summary>
    /// Qualified in full because this helper has the same name as the library's JsonContent.
    /// </summary>
    private static HttpContent JsonContent(JsonNode body) => System.Net.Http.Json.JsonContent.Create(body);
}
