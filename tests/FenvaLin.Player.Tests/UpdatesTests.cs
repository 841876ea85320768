/*
 * Runs the player's update flow end to end against a locally started backend. Each test starts the
 * backend, creates a player over it, and waits for the update check to settle. It then drives
 * UpdateViewModel commands and asserts on the view model, on UpdateStateService and its Changed
 * event, on the tray menu, or on files in the player's data folder. Helpers build the desktop tray
 * menu by reflection and collect the texts a headless window renders. Most tests clear the snooze
 * version in a finally block.
 */
using System.Reflection;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using Avalonia.VisualTree;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Update;
using FenvaLin.Player.Desktop.Services;
using FenvaLin.Player.Tests.Support;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Tests;

/// <summary>
/// The hosted check finds the stand-in's newer release through the releases API, the
/// banner, tray item and System row show it, the notes open, the download runs with progress, and
/// "Later" snoozes it across a restart.
/// </summary>
public class UpdatesTests
{
    /// <summary>
    /// The name the check must match for a release; it also appears in the downloaded file name and
    /// in the backend's release folder path, so all three must agree.
    /// </summary>
    private const string Variant = "linux-desktop-x64";

    [AvaloniaFact]
    public async Task Hosted_check_finds_the_newer_release_and_the_banner_tray_and_system_row_show_it()
    {
        // The player's using is declared after this one, so the player is disposed first and the
        // backend last.
        await using var backend = await BackendHost.StartAsync();
        using var player = PlayerHost.Create(backend);
        var vm = player.Get<UpdateViewModel>();
        try
        {
            // Nothing in the test starts the check, so this waits for the one that runs once the
            // player is created.
            await PlayerHost.WaitUntil(() => vm.IsAvailable, what: "the update offer");

            Assert.True(vm.IsBannerVisible);
            Assert.Equal("New version 1.1.0 is ready", vm.Title);
            // The releases API hands the installer to the system: the banner offers the download.
            Assert.Equal("Download", vm.PrimaryLabel);
            Assert.Equal("New: 1.1.0", vm.SystemBadge);
            Assert.StartsWith("Last checked ", vm.LastCheckedText);
            Assert.False(vm.IsStoreManaged);

            // shown reads a flag that turns true only when the tray menu invokes the show-window
            // callback passed in BuildTray.
            var tray = BuildTray(player, out var shown);
            var item = UpdateItem(tray);
            Assert.NotNull(item);
            Assert.Equal("Update available: 1.1.0...", item!.Header);
            // The tray item shows the window and opens the notes.
            ((INativeMenuItemExporterEventsImplBridge)item).RaiseClicked();
            Assert.True(shown());
            Assert.True(vm.IsNotesOpen);
        }
        finally { ClearSnooze(player); }
    }

    [AvaloniaFact]
    public async Task View_notes_shows_the_release_markdown_in_the_dialog()
    {
        // editData changes the backend's data before it starts; every release gets the same notes,
        // so the offered one carries them whichever it is.
        await using var backend = await BackendHost.StartAsync(editData: d =>
        {
            foreach (var r in d["releases"]!.AsArray())
                r!["notesMarkdown"] = "## Fixes\n- Faster sync after a reconnect\n- Tray icon keeps its colour\n\nThanks for waiting.";
        });
        using var player = PlayerHost.Create(backend);
        var vm = player.Get<UpdateViewModel>();
        try
        {
            await PlayerHost.WaitUntil(() => vm.IsAvailable, what: "the update offer");
            // Without a theme, templated controls get no visual tree in the headless platform and
            // their texts could not be found.
            EnsureTheme();
            var window = new Window { Width = 900, Height = 700, Content = new UpdateDialogs() };
            window.Show();
            // Before ViewNotes the notes title is absent, so the later assert proves the dialog
            // follows IsNotesOpen.
            Assert.DoesNotContain("Version 1.1.0 notes", Texts(window));

            vm.ViewNotes();
            // Flushes queued UI work so bindings and layout reflect the open dialog before its
            // texts are read.
            Dispatcher.UIThread.RunJobs();
            var texts = Texts(window);
            Assert.Contains("Version 1.1.0 notes", texts);
            // The heading is shown in capitals.
            Assert.Contains(texts, t => t.Equals("Fixes", StringComparison.OrdinalIgnoreCase));
            Assert.Contains(texts, t => t.Contains("Faster sync after a reconnect"));
            Assert.Contains(texts, t => t.Contains("Tray icon keeps its colour"));
            Assert.Contains(texts, t => t.Contains("Thanks for waiting."));
            // The empty-notes fallback must not appear when the release has notes.
            Assert.DoesNotContain("No notes were added for this version.", texts);

            // The dialog's Close button closes it.
            var close = window.GetVisualDescendants().OfType<Button>().First(b => Equals(b.Content, "Close"));
            // Runs the bound command directly, as a click would, with no parameter.
            close.Command!.Execute(null);
            Dispatcher.UIThread.RunJobs();
            Assert.False(vm.IsNotesOpen);
            window.Close();
        }
        finally { ClearSnooze(player); }
    }

    [AvaloniaFact]
    public async Task Download_asks_first_while_music_plays_then_reports_progress_and_ends_with_the_file()
    {
        await using var backend = await BackendHost.StartAsync();
        // A package big enough for several progress steps.
        var package = new byte[3 * 1024 * 1024];
        // A fixed seed gives the same bytes on every run, and random content makes the final byte
        // comparison catch truncated or reordered data.
        new Random(17).NextBytes(package);
        // Overwrites the package the backend serves before the player exists, so the download
        // fetches these bytes.
        File.WriteAllBytes(PackagePath(backend), package);
        using var player = PlayerHost.Create(backend);
        var vm = player.Get<UpdateViewModel>();
        var state = player.Get<UpdateStateService>();
        try
        {
            await PlayerHost.WaitUntil(() => vm.IsAvailable, what: "the update offer");
            var seen = new List<UpdateState>();
            // The list is locked on every add and every read, since the handler and the waits need
            // not run on the same thread.
            state.Changed += () => { lock (seen) seen.Add(state.Current); };

            // Music playing: the operator confirms first; cancelling leaves the offer as it was.
            state.IsPlaybackActiveProvider = () => true;
            // With playback reported active, RequestPrimary opens the confirmation instead of
            // starting the download.
            vm.RequestPrimary();
            Assert.True(vm.IsConfirmOpen);
            vm.CancelConfirm();
            Assert.False(vm.IsConfirmOpen);
            // Cancelling leaves the state service on the same Available offer.
            Assert.IsType<UpdateState.Available>(state.Current);

            vm.RequestPrimary();
            vm.Proceed();
            // Applying comes after the download, so once it is seen the recorded states hold the
            // whole download.
            await PlayerHost.WaitUntil(() => { lock (seen) return seen.Any(s => s is UpdateState.Applying); }, what: "the apply step");

            UpdateState[] states;
            lock (seen) states = seen.ToArray();
            // Percent values in the order they were reported.
            var percents = states.OfType<UpdateState.Downloading>().Select(d => d.PercentComplete).ToArray();
            // On failure the message lists the percents that were seen.
            Assert.True(percents.Length >= 4, $"progress steps: {string.Join(",", percents)}");
            // Order() sorts ascending, so equality means the values never went down; repeats pass,
            // e.g. 10,40,40,100 passes but 40,10 fails.
            Assert.Equal(percents.Order().ToArray(), percents);
            Assert.Equal(100, percents[^1]);
            // FindIndex gives the first Applying entry, which exists after the wait above; the
            // state just before it must be ReadyToRestart.
            Assert.IsType<UpdateState.ReadyToRestart>(states[Array.FindIndex(states, s => s is UpdateState.Applying) - 1]);
            // The download lands in the updates folder under the data path, named from version and
            // variant.
            var file = Path.Combine(player.Get<IOptions<PlayerConfig>>().Value.GetDataPath(), "updates", $"fenvalin-player-1.1.0-{Variant}.bin");
            Assert.Equal(package, File.ReadAllBytes(file));
            // No file with the .part suffix may be left beside the finished download.
            Assert.False(File.Exists(file + ".part"));
        }
        finally { ClearSnooze(player); }
    }

    [AvaloniaFact]
    public async Task A_failed_download_leaves_no_partial_file_and_retry_fetches_it()
    {
        await using var backend = await BackendHost.StartAsync();
        using var player = PlayerHost.Create(backend);
        var vm = player.Get<UpdateViewModel>();
        var state = player.Get<UpdateStateService>();
        var updates = Path.Combine(player.Get<IOptions<PlayerConfig>>().Value.GetDataPath(), "updates");
        var file = Path.Combine(updates, $"fenvalin-player-1.1.0-{Variant}.bin");
        try
        {
            await PlayerHost.WaitUntil(() => vm.IsAvailable, what: "the update offer");
            // Removes any earlier download of this version, so the later assert that the file is
            // absent is about this failure.
            if (File.Exists(file)) File.Delete(file);
            var package = PackagePath(backend);
            var content = File.ReadAllBytes(package);
            // With the served package gone the download fails; its bytes are kept to restore it
            // for the retry.
            File.Delete(package);

            // No confirmation step is passed here; the test goes straight to waiting for the
            // error.
            vm.RequestPrimary();
            await PlayerHost.WaitUntil(() => vm.IsError, what: "the failed download");
            Assert.True(vm.IsBannerVisible);
            Assert.Equal("Update could not be downloaded", vm.Title);
            Assert.False(File.Exists(file));
            // The failure must also leave no partial files of any name in the updates folder.
            Assert.Empty(Directory.GetFiles(updates, "*.part"));

            File.WriteAllBytes(package, content);
            var applied = false;
            // The compound OR keeps the flag true once Applying has been seen, even if the state
            // moves on.
            state.Changed += () => applied |= state.Current is UpdateState.Applying;
            vm.Retry();
            await PlayerHost.WaitUntil(() => applied, what: "the retried download");
            Assert.Equal(content, File.ReadAllBytes(file));
        }
        finally { ClearSnooze(player); }
    }

    [AvaloniaFact]
    public async Task Later_hides_the_banner_and_tray_item_until_the_snooze_ends_across_restarts()
    {
        await using var backend = await BackendHost.StartAsync();
        // One folder shared by all three player instances, so what the first stores is read by the
        // later starts.
        var folder = TestEnvironment.NewFolder("player");
        // Not a using declaration because player is reassigned on each restart; the finally block
        // disposes whichever instance is current.
        var player = PlayerHost.Create(backend, folder: folder);
        try
        {
            var vm = player.Get<UpdateViewModel>();
            await PlayerHost.WaitUntil(() => vm.IsAvailable, what: "the update offer");
            var tray = BuildTray(player, out _);
            Assert.NotNull(UpdateItem(tray));

            vm.Later();
            await PlayerHost.WaitUntil(() => !vm.IsBannerVisible, what: "the banner to hide");
            var snoozed = Assert.IsType<UpdateState.Snoozed>(player.Get<UpdateStateService>().Current);
            Assert.Equal("1.1.0", snoozed.Version);
            // Until must be about 24 hours ahead; the lower bound of 23.9 hours leaves room for
            // the time since Later ran.
            Assert.InRange(snoozed.Until - DateTimeOffset.UtcNow, TimeSpan.FromHours(23.9), TimeSpan.FromHours(24));
            Assert.Equal("", vm.SystemBadge);
            // Lets the tray menu apply the state change before the item is looked up again.
            Dispatcher.UIThread.RunJobs();
            Assert.Null(UpdateItem(tray));

            // A restart keeps the snooze: the check finds the same version and leaves it hidden.
            player.Dispose();
            // Same backend and folder, so the stored snooze is read at this start.
            player = PlayerHost.Create(backend, folder: folder);
            var state = player.Get<UpdateStateService>();
            // Waits on LastCheckedAt rather than on a state, since the expected state stays
            // Snoozed.
            await PlayerHost.WaitUntil(() => state.LastCheckedAt is not null, what: "the check after the restart");
            Assert.IsType<UpdateState.Snoozed>(state.Current);
            Assert.False(player.Get<UpdateViewModel>().IsBannerVisible);

            // Once the snooze has ended the next start offers the version again.
            player.Get<IUpdatePreferenceStore>().Set("update_snooze_until", DateTimeOffset.UtcNow.AddMinutes(-1).ToString("O"));
            // The snooze end written just above lies a minute in the past in round-trip "O"
            // format; disposing and recreating makes the next start read it.
            player.Dispose();
            player = PlayerHost.Create(backend, folder: folder);
            var again = player.Get<UpdateViewModel>();
            await PlayerHost.WaitUntil(() => again.IsAvailable, what: "the offer after the snooze");
            Assert.True(again.IsBannerVisible);
        }
        finally
        {
            // The snooze is cleared before Dispose because the preference store is resolved from
            // this player.
            ClearSnooze(player);
            player.Dispose();
        }
    }

    [AvaloniaFact]
    public async Task Only_a_newer_release_of_this_variant_is_offered()
    {
        await using var backend = await BackendHost.StartAsync();
        // Running version against the stand-in's 1.1.0: a leading "v" and a pre-release suffix
        // are set aside; missing parts count as 0.
        foreach (var (running, offered) in new[] { ("1.1.0", false), ("v1.1", false), ("1.2.0-beta", false), ("1.0.9", true), ("v1.0.0-rc.1", true) })
        {
            // Each running version gets its own player through the Player:AppVersion setting.
            // Traced against 1.1.0: "v1.1" becomes 1.1.0, equal, so no offer. "1.2.0-beta" becomes
            // 1.2.0, newer, so no offer. "v1.0.0-rc.1" becomes 1.0.0, older, so offered.
            using var player = PlayerHost.Create(backend, settings: new Dictionary<string, string?> { ["Player:AppVersion"] = running });
            var state = player.Get<UpdateStateService>();
            await PlayerHost.WaitUntil(() => state.LastCheckedAt is not null, what: "the check at start");
            // The message names the running version and the state reached, so a failing row is
            // identifiable.
            Assert.True(offered == (state.Current is UpdateState.Available), $"running {running}: {state.Current}");
        }

        // No release of this system's variant: the check ends with nothing on offer.
        await using var other = await BackendHost.StartAsync(editData: d =>
        {
            // Every release gets a variant other than this system's, so none can match.
            foreach (var r in d["releases"]!.AsArray()) r!["variant"] = "macos-desktop-arm64";
        });
        using var host = PlayerHost.Create(other);
        var idle = host.Get<UpdateStateService>();
        await PlayerHost.WaitUntil(() => idle.LastCheckedAt is not null, what: "the check at start");
        // Idle here means the check completed and found nothing, rather than failing or offering.
        Assert.IsType<UpdateState.Idle>(idle.Current);
    }

    [AvaloniaFact]
    public async Task Composite_falls_back_to_the_releases_api_and_a_store_build_offers_nothing()
    {
        await using var backend = await BackendHost.StartAsync();
        using var player = PlayerHost.Create(backend);
        // Resolved from the player, so it uses the player's backend settings and data path.
        var releases = player.Get<ReleasesApiUpdateProvider>();
        var loggers = player.Get<ILoggerFactory>();
        var store = new StoreManagedUpdateProvider();

        // Windows: the in-place provider first; when it finds nothing or fails, the releases API.
        var composite = new CompositeUpdateProvider(store, releases, loggers.CreateLogger<CompositeUpdateProvider>());
        // The store provider is asked first and returns nothing, so the result comes from the
        // releases API.
        var found = await composite.CheckAsync();
        Assert.Equal("1.1.0", found?.Version);
        Assert.Equal("- Stand-in release for the update check.", found?.ReleaseNotes);
        // Asserted false once the releases API has supplied the result.
        Assert.False(composite.CanApplyInPlace);
        // A Progress with no handler discards the reports; only the resulting file is checked.
        await composite.DownloadAsync(new Progress<int>());
        Assert.True(File.Exists(Path.Combine(player.Get<IOptions<PlayerConfig>>().Value.GetDataPath(), "updates", $"fenvalin-player-1.1.0-{Variant}.bin")));

        // The first provider throws on check, yet the composite still returns the releases result,
        // so that exception does not reach the caller.
        var failing = new CompositeUpdateProvider(new ThrowingProvider(), releases, loggers.CreateLogger<CompositeUpdateProvider>());
        Assert.Equal("1.1.0", (await failing.CheckAsync())?.Version);

        // A store-managed build: no offer, and the System row says where updates come from.
        Assert.Null(await store.CheckAsync());
        // A separate state service, coordinator and view model wired only to the store provider,
        // apart from the player's own instances.
        var state = new UpdateStateService(loggers.CreateLogger<UpdateStateService>());
        var coordinator = new UpdateCoordinator(state, store, player.Get<IUpdatePreferenceStore>(), loggers.CreateLogger<UpdateCoordinator>());
        using var vm = new UpdateViewModel(state, coordinator, store, player.Get<FenvaLin.Player.Localization.ILocalizationService>(), loggers.CreateLogger<UpdateViewModel>());
        Assert.True(vm.IsStoreManaged);
        Assert.Equal("Updates come from the Mac App Store", vm.StoreManagedText);
        Assert.False(vm.IsBannerVisible);
    }

    /// <summary>
    /// CheckAsync is expression-bodied and not async, so it throws as soon as it is called rather
    /// than returning a faulted task. DownloadAsync and ApplyAndRestartAsync also throw, so any
    /// call to them fails the test.
    /// </summary>
    private sealed class ThrowingProvider : IUpdateProvider
    {
        public bool CanApplyInPlace => true;
        public Task<UpdateCheckResult?> CheckAsync(CancellationToken ct = default) => throw new HttpRequestException("feed down");
        public Task DownloadAsync(IProgress<int> progress, CancellationToken ct = default) => throw new InvalidOperationException();
        public Task ApplyAndRestartAsync(bool background, CancellationToken ct = default) => throw new InvalidOperationException();
    }

    /// <summary>The stand-in's package of the Linux release, in its work folder.</summary>
    private static string PackagePath(BackendHost backend) => Path.Combine(
        Path.GetDirectoryName(backend.DataFile)!, "work", "media", "releases", Variant, "1.1.0", $"fenvalin-player-1.1.0-{Variant}.bin");

    /// <summary>The desktop's tray menu (internal to the desktop part) built as App builds it.</summary>
    private static TrayIcon BuildTray(PlayerHost player, out Func<bool> shown)
    {
        var wasShown = false;
        shown = () => wasShown;
        // throwOnError makes a renamed or moved TrayMenu fail here with a clear exception instead
        // of a null.
        var type = typeof(DesktopPreferences).Assembly.GetType("FenvaLin.Player.Desktop.Layout.TrayMenu", throwOnError: true)!;
        // NonPublic is in the binding flags so a non-public constructor is found. The arguments
        // are the application, the player's services, the show-window callback that sets the flag,
        // and an action that does nothing.
        var menu = Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
            [Application.Current!, player.Services, (Action)(() => wasShown = true), (Action)(() => { })], null)!;
        // Build takes no arguments; calling it registers the tray icon on the application.
        type.GetMethod("Build")!.Invoke(menu, null);
        // Takes the most recently registered icon, the one Build just added, even if earlier tests
        // left icons on the application.
        return TrayIcon.GetIcons(Application.Current!)!.Last();
    }

    /// <summary>
    /// Matches by header prefix, so the result is null once the update item has been removed from
    /// the menu.
    /// </summary>
    private static NativeMenuItem? UpdateItem(TrayIcon tray) =>
        tray.Menu!.Items.OfType<NativeMenuItem>().FirstOrDefault(i => i.Header?.StartsWith("Update available") == true);

    private static void EnsureTheme()
    {
        // Adds the theme only when none is present, so repeated calls across tests do not stack
        // themes.
        if (!Application.Current!.Styles.OfType<Avalonia.Themes.Fluent.FluentTheme>().Any())
            Application.Current.Styles.Add(new Avalonia.Themes.Fluent.FluentTheme());
    }

    /// <summary>
    /// Delegates to the shared support helper that gathers the texts shown in the window.
    /// </summary>
    private static List<string> Texts(Window window) => ShownPage.TextsOf(window);

    /// <summary>The preferences are per user and shared by the whole run: leave no snooze behind.</summary>
    private static void ClearSnooze(PlayerHost player) => player.Get<IUpdatePreferenceStore>().Set("update_snooze_version", "");
}
