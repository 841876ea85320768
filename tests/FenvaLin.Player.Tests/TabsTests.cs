/*
 * Checks the shell's five tabs in a headless Avalonia window, then checks the presenters behind
 * them directly. The window tests start a backend host and a paired player, open a page through
 * ShownPage, poll its view model until data has arrived, act on controls or the view model, and
 * finally require that no binding warnings were logged. The plain tests build each presenter over
 * a LocalizationService and the fixed Evening clock, feed it hand-made states, and compare the
 * results with strings formatted from that same localization, so they hold whatever the wording
 * is.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Input.Platform;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Desktop;
using FenvaLin.Player.Desktop.Layout;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Localization;
using FenvaLin.Player.Tests.Support;
using static FenvaLin.Player.Tests.Support.StandInData;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.Pages;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using static FenvaLin.Player.Tests.Support.OnSiteControlSupport;

namespace FenvaLin.Player.Tests;

/// <summary>
/// The five tabs of the shell, each page opened as the shell opens it, over a player
/// paired with the backend stand-in (its two zones blocked by the unpaid answer).
/// </summary>
public class TabsTests
{
    /// <summary>
    /// Expected texts are built from the same string tree the pages read, never from literals, so a
    /// change of wording does not break the asserts.
    /// </summary>
    private static Localization.Localization L(IServiceProvider services) =>
        services.GetRequiredService<ILocalizationService>().Current;

    [AvaloniaFact]
    public void Tab_buttons_and_view_model_requests_swap_the_page_and_move_the_highlight()
    {
        AppHost.Initialize(App.Services);
        // The factory form builds the shell after ShownPage has installed its log sink, so binding
        // warnings raised while the shell is constructed are counted too.
        using var shown = new ShownPage(() => new MainShell());
        var shell = (MainShell)shown.Page;
        var host = shell.FindControl<ContentControl>("PageHost")!;
        Assert.IsType<HomePage>(host.Content);

        // Raises Click directly rather than pressing the pointer, then drains the UI dispatcher so
        // that any work the handler posted has run before the asserts look at the page host.
        void Click(string tab)
        {
            shell.FindControl<Button>(tab)!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            Dispatcher.UIThread.RunJobs();
        }
        string[] tabs = ["TabNowPlaying", "TabSchedule", "TabDownloads", "TabActivity", "TabSystem"];
        // Assert.Single fails unless exactly one tab button carries the active class. That checks
        // both that the highlight moved and that the previous one was cleared.
        string Active() => Assert.Single(tabs, t => shell.FindControl<Button>(t)!.Classes.Contains("active"));

        // Each click starts from a page other than the one it asks for. The last step returns to
        // Now Playing, so the loop also covers going back to the first page.
        foreach (var (tab, page) in new (string, Type)[]
        {
            ("TabSchedule", typeof(SchedulePage)), ("TabDownloads", typeof(DownloadsPage)),
            ("TabActivity", typeof(ActivityPage)), ("TabSystem", typeof(SystemPage)), ("TabNowPlaying", typeof(HomePage)),
        })
        {
            var old = host.Content;
            Click(tab);
            Assert.IsType(page, host.Content);
            Assert.Equal(tab, Active());
            Assert.NotSame(old, host.Content);
        }

        // The Activity links ask the shell for a tab through the bus.
        Click("TabActivity");
        ((ActivityViewModel)((Control)host.Content!).DataContext!).OpenLink(ActivityLink.Downloads);
        // The link reaches the shell as a bus request, so the dispatcher is drained before the
        // page and highlight are checked.
        Dispatcher.UIThread.RunJobs();
        Assert.IsType<DownloadsPage>(host.Content);
        Assert.Equal("TabDownloads", Active());
        // The bus request is raised here without any page, which shows that the shell answers the
        // bus itself and not only the Activity page.
        App.Services.GetRequiredService<PlayerEventBus>().RaiseTabRequested(PlayerTab.System);
        Dispatcher.UIThread.RunJobs();
        Assert.IsType<SystemPage>(host.Content);
        Assert.Equal("TabSystem", Active());

        // No broker here: the connection badge reads disconnected, in the error colours.
        Assert.Equal(L(App.Services).Player.Sync.Connection.Disconnected, shell.FindControl<TextBlock>("ConnectionBadgeText")!.Text);
        Assert.Contains("off", shell.FindControl<Border>("ConnectionPill")!.Classes);
        // Connected, the pill reads how long: the two largest units, truncated.
        string Up(TimeSpan t) => ConnectionBadge.Elapsed(t, "{0}d", "{0}h", "{0}m", "{0}s");
        // Worked values: 2 d 5 h 30 m keeps days and hours and drops the minutes. 6 h 54 m 59 s
        // drops the seconds. 30.9 minutes and 42.9 seconds are truncated, not rounded. A negative
        // span reads 0s.
        Assert.Equal(["2d 5h", "6h 54m", "30m", "42s", "0s"], new[]
        {
            new TimeSpan(2, 5, 30, 0), new TimeSpan(6, 54, 59), TimeSpan.FromMinutes(30.9), TimeSpan.FromSeconds(42.9), TimeSpan.FromSeconds(-3),
        }.Select(Up));
        // When connected, For joins the label and the elapsed text with a middle dot, and the
        // second item is true.
        Assert.Equal(("Connected · 6h 54m", true), ConnectionBadge.For(true, "Connected", "Disconnected", "6h 54m"));
        // The message lists every logged binding error, so a failure shows which bindings broke.
        // The same check closes each window test below.
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Now_playing_shows_the_zones_and_opens_list_detail_and_full_screen()
    {
        await using var backend = await BackendHost.StartAsync();
        // await using disposes in reverse order of declaration, so the player is torn down while
        // the backend it talks to is still up.
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownPage(() => new HomePage());
        var vm = (HomeViewModel)shown.Page.DataContext!;
        var l = L(player.Services);
        // Both the zone count and a non-empty greeting are awaited, since the view model fills
        // after the page is built and asserting earlier would race that load.
        await PlayerHost.WaitUntil(() => vm.Zones.Count == 2 && vm.Greeting.Length > 0, what: "both zones on the page");

        // Blocked by the unpaid answer: the hero says so, with no zone playing.
        Assert.Equal(l.Player.DeviceHealth.Hero.SubscriptionExpired, vm.Greeting);
        // The subtitle reads zero of two zones active, because the blocked answer stops playback
        // in both zones.
        Assert.Equal(string.Format(l.Player.Playback.Hero.ZonesActive, 0, 2), vm.Subtitle);
        Assert.True(shown.Shows("Main Floor") && shown.Shows("Terrace"));
        Assert.True(vm.ShowZoneStrip);

        // List: the first zone is picked for the detail card; a strip chip picks another.
        vm.ShowList();
        Assert.True(vm.IsListView);
        // ShowList picks the first zone for the detail card without any user choice.
        Assert.Equal("Main Floor", vm.Detail?.ZoneName);
        var terrace = vm.Zones.Single(z => z.ZoneName == "Terrace");
        var revealed = new List<string>();
        vm.RevealRequested += r => revealed.Add(r.ZoneName);
        // Reveal sets Detail, marks that zone's chip selected and raises RevealRequested exactly
        // once with the zone.
        vm.Reveal(terrace);
        Assert.Same(terrace, vm.Detail);
        Assert.True(terrace.IsSelected);
        Assert.Equal(["Terrace"], revealed);
        Assert.Contains(vm.BlockRows, b => b.ZoneName == "Terrace");
        vm.ShowCards();
        Assert.True(vm.IsCardView);

        // Full screen opens on a zone and closes again.
        vm.OpenFullscreen(terrace);
        Assert.True(vm.IsFullscreenOpen);
        Assert.Same(terrace, vm.NowPlaying);
        vm.CloseFullscreen();
        Assert.False(vm.IsFullscreenOpen);
        // Closing clears NowPlaying as well as the flag, so a later open cannot show a stale zone.
        Assert.Null(vm.NowPlaying);
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Now_playing_shows_the_tracks_the_zones_play_when_paid()
    {
        await using var backend = await BackendHost.StartAsync(paid: true);
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownPage(() => new HomePage());
        var vm = (HomeViewModel)shown.Page.DataContext!;
        var l = L(player.Services);
        // Which title each zone is on depends on timing, so the wait accepts any of these titles
        // for either zone.
        string[] titles = ["First Light", "Open Doors", "Coffee Steam", "Window Seat", "Low Lamps", "Harbour Walk", "Late Table"];
        await PlayerHost.WaitUntil(() => vm.Zones.Count == 2 && vm.Zones.All(z => titles.Contains(z.TrackTitle)), what: "both zones playing");

        // Both hero lines are wrapped and compared together. This relies on the value equality of
        // NowPlayingHero, and a failure shows both lines at once.
        Assert.Equal(new NowPlayingHero(l.Player.Playback.Hero.PlayingSmoothly, string.Format(l.Player.Playback.Hero.ZonesActive, 2, 2)),
            new NowPlayingHero(vm.Greeting, vm.Subtitle));
        Assert.All(vm.Zones, z => Assert.True(shown.Shows(z.TrackTitle)));
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Schedule_shows_the_week_today_blocks_announcements_and_zone_tabs()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownPage(() => new SchedulePage());
        var vm = (ScheduleViewModel)shown.Page.DataContext!;
        // The Welcome text appears only once the announcements are read, so the wait covers zones,
        // working hours and announcements together.
        await PlayerHost.WaitUntil(() => vm.IsReady && vm.ZoneTabs.Count == 2 && shown.Shows("Welcome"), what: "the schedule read");

        Assert.True(vm.ShowZoneTabs);
        // Order() keeps the check independent of the order in which the page lists its tabs.
        Assert.Equal(["Main Floor", "Terrace"], vm.ZoneTabs.Select(t => t.Name).Order());
        Assert.Equal(7, vm.Week.Days.Count);
        Assert.True(vm.Hours.IsOpen);
        Assert.True(shown.Shows("All day"));

        // A zone tab picks that zone's blocks.
        var terrace = vm.ZoneTabs.Single(t => t.Name == "Terrace");
        // The tab model is selected directly, not clicked. The wait also requires Main Floor to
        // lose its selection, so the tabs behave as a single choice.
        terrace.IsSelected = true;
        await PlayerHost.WaitUntil(() => vm.ZoneTabs.Single(t => t.Name == "Terrace").IsSelected
            && vm.ZoneTabs.Single(t => t.Name == "Main Floor").IsSelected == false, what: "the Terrace tab picked");
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Downloads_shows_the_downloaded_files_with_filters_and_sync()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownPage(() => new DownloadsPage());
        var vm = (DownloadsViewModel)shown.Page.DataContext!;
        // DoneCount is a string. Eight files local means the seven music files, matching
        // MusicCard.Local below, plus one more, such as the Welcome announcement shown next.
        await PlayerHost.WaitUntil(() => vm.Rows.Count > 0 && vm.DoneCount == "8", what: "the eight files local");

        Assert.True(shown.Shows("First Light"));
        Assert.True(shown.Shows("Welcome"));
        Assert.Equal(7, vm.MusicCard?.Local);

        // With no failures the failed list is empty, and EmptyIsGood marks that emptiness as the
        // good case. Picking one list also clears the All flag.
        vm.IsFailedList = true;
        Assert.True(vm.IsFailedList && !vm.IsAllList);
        Assert.Empty(vm.Rows);
        Assert.True(vm.EmptyIsGood);
        vm.IsDoneList = true;
        // The done list holds all eight files.
        Assert.Equal(8, vm.Rows.Count);
        // Each sync row is named by its kind, the four location settings apart.
        string[] kinds = ["Schedule", "Announcements", "Zones", "Working hours", "Prayer times", "Time zone"];
        await PlayerHost.WaitUntil(() => vm.SyncRows.Count == kinds.Length, what: "the six sync rows");
        Assert.Equal(kinds, vm.SyncRows.Select(r => r.Name));

        // The shell's sync button: a full sync that reaches the server.
        var lastSync = player.Get<LastSyncState>();
        // The time of the last success is read before the request, so the wait passes only on a
        // sync that finished after it.
        var before = lastSync.LastSuccessAt;
        player.Get<PlayerLifecycleService>().RequestSync();
        await PlayerHost.WaitUntil(() => lastSync.LastSuccessAt > before, what: "the manual sync done");
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Activity_shows_the_feed_and_filters_it_to_the_problems()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownPage(() => new ActivityPage());
        var vm = (ActivityViewModel)shown.Page.DataContext!;
        // Counts the rows across all day groups.
        int Rows() => vm.Feed.Groups.Sum(g => g.Rows.Count);
        // The unpaid answer stops playback: an open problem beside the start and sync rows.
        await PlayerHost.WaitUntil(() => vm.Feed.ProblemCount > 0 && Rows() > vm.Feed.ProblemCount, what: "the feed read");
        Assert.True(vm.IsAllFilter);
        Assert.True(shown.Shows(vm.Feed.Groups[0].Rows[0].Title));

        var all = Rows();
        vm.IsProblemsFilter = true;
        Assert.True(vm.IsProblemsFilter && !vm.IsAllFilter);
        // The range requires the Problems filter to keep at least one row and to drop at least one
        // row.
        Assert.InRange(Rows(), 1, all - 1);
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Activity_run_of_tracks_opens_on_a_press_and_folds_on_the_next()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        // Three tracks played back to back, as the play log reports each row it wrote.
        string[] tracks = ["Window Seat", "Coffee Steam", "Late Table"];
        // The PlayedAt values of 9, 8 and 7 minutes ago put the three rows next to each other, so
        // the feed can fold them into one run.
        for (var i = 0; i < tracks.Length; i++)
            player.Get<PlayLogRecorder>().ReportWritten(new PlayLog { ZoneId = MainFloor, TrackTitle = tracks[i], PlayedAt = DateTime.UtcNow.AddMinutes(i - 9) });

        using var shown = new ShownPage(() => new MainShell());
        // The Activity page is opened inside the whole shell, so its rows are real visual children
        // that the pointer can hit.
        shown.Page.FindControl<Button>("TabActivity")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // SingleOrDefault also fails the test if more than one run row appears.
        EventRowControl? Run() => shown.Page.GetVisualDescendants().OfType<EventRowControl>()
            .SingleOrDefault(r => r.DataContext is ActivityRow { IsRun: true });
        await PlayerHost.WaitUntil(() => shown.Texts().Count > 0 && Run() is not null, what: "the three tracks folded into one run");
        // Folded, the run shows none of its track titles.
        Assert.DoesNotContain(tracks, shown.Shows);

        // A press on the run's line, where the pointer is on screen.
        void Press()
        {
            var run = Run()!;
            // BringIntoView, followed by the layout pass inside Texts, puts the row on screen
            // before its position is taken, so the press lands on it.
            run.BringIntoView();
            shown.Texts();
            var window = TopLevel.GetTopLevel(run)!;
            // The point lies 200 px in and 8 px down inside the row. It is translated from row
            // coordinates to window coordinates for the headless mouse input.
            var at = run.TranslatePoint(new Point(200, 8), window)!.Value;
            window.MouseDown(at, MouseButton.Left);
            window.MouseUp(at, MouseButton.Left);
        }
        Press();
        Assert.All(tracks, t => Assert.True(shown.Shows(t), t));
        // A second press on the same spot folds the run again.
        Press();
        Assert.DoesNotContain(tracks, shown.Shows);
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task System_shows_the_device_health_and_copies_the_id_and_support_text()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownPage(() => new SystemPage());
        var vm = (SystemViewModel)shown.Page.DataContext!;
        // Both flags are awaited because the zones and the organization name reach the device card
        // after the page opens.
        await PlayerHost.WaitUntil(() => vm.HasZones && vm.HasOrganizationName, what: "the device card filled");

        Assert.True(shown.Shows(vm.PlayerId));
        Assert.True(shown.Shows("Demo Organization") && shown.Shows("Main Floor") && shown.Shows("Terrace"));
        Assert.True(shown.Shows(vm.VersionLabel));

        // The copy buttons put the text on the clipboard, then flash "Copied".
        var copy = shown.Page.GetVisualDescendants().OfType<Button>().First(b => Equals(b.Content, vm.Labels.Copy));
        copy.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        // The flag is polled because the clipboard write is asynchronous. Five seconds is enough,
        // since copying needs no network.
        await PlayerHost.WaitUntil(() => vm.IsPlayerIdCopied, TimeSpan.FromSeconds(5), "the id copied");
        Assert.Equal(vm.Labels.Copied, vm.CopyPlayerIdLabel);
        // The text is read back through the headless window's clipboard, so the test shows it
        // really landed there and not only that the label flashed.
        Assert.Equal(vm.PlayerId, await TopLevel.GetTopLevel(shown.Page)!.Clipboard!.TryGetTextAsync());
        Assert.Contains(vm.VersionLabel, vm.SupportText);
        Assert.Contains("Demo Organization", vm.SupportText);
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    /// <summary>
    /// Uses the default LocalizationOptions. The presenter tests below compare against loc.Current,
    /// so they do not depend on which language that default picks.
    /// </summary>
    private static LocalizationService English() => new(Microsoft.Extensions.Options.Options.Create(new LocalizationOptions()));

    // Friday 18 December 2026, 19:05 at the location (UTC here).
    private static readonly FixedClock Evening = new(new DateTimeOffset(2026, 12, 18, 19, 5, 0, TimeSpan.Zero));

    /// <summary>
    /// Builds two zones, Main Floor and Terrace, with all of the given blocks on Main Floor and
    /// none on Terrace. Each block is active, labelled Dinner and on the Lounge playlist. With no
    /// blocks given, Main Floor has an empty schedule.
    /// </summary>
    private static SyncState Program(params (string Start, string End)[] blocks)
    {
        var zone = Guid.NewGuid();
        var state = new SyncState();
        state.Zones[zone] = new ZoneInfoDto("Main Floor", 80, true, "Speakers", "", "off");
        state.Zones[Guid.NewGuid()] = new ZoneInfoDto("Terrace", 80, true, "Speakers", "", "off");
        state.Schedules[zone] = blocks.Select(b => new ScheduleBlockDto(Guid.NewGuid(), zone, Guid.NewGuid(), "Lounge", "Dinner",
            b.Start, b.End, 127, null, null, true, false, false)).ToList();
        return state;
    }

    [Fact]
    public void Hero_line_puts_the_block_before_playing_then_the_window_then_the_next_start()
    {
        var loc = English();
        var l = loc.Current.Player;
        var presenter = new NowPlayingPresenter(loc, Evening);

        // With no zones, the hero reads the waiting lines whatever the schedule holds.
        Assert.Equal(new NowPlayingHero(l.Playback.Hero.NoZones, l.Playback.Hero.WaitingForZones), presenter.Hero(new SyncState(), 0, 0, false));
        // Blocked outranks what plays.
        Assert.Equal(new NowPlayingHero(l.DeviceHealth.Hero.SubscriptionExpired, string.Format(l.Playback.Hero.ZonesActive, 2, 2)),
            presenter.Hero(Program(("18:00", "20:00")), 2, 2, true));
        // A zone that is heard outranks the schedule: one of two zones active reads as playing
        // even with no blocks.
        Assert.Equal(new NowPlayingHero(l.Playback.Hero.PlayingSmoothly, string.Format(l.Playback.Hero.ZonesActive, 1, 2)),
            presenter.Hero(Program(), 2, 1, false));
        // Inside a block's window with nothing heard yet still reads as playing.
        Assert.Equal(new NowPlayingHero(l.Playback.Hero.PlayingSmoothly, string.Format(l.Playback.Hero.ZonesActive, 0, 2)),
            presenter.Hero(Program(("18:00", "20:00")), 2, 0, false));
        // Later today: the start and the countdown, the nearest start first.
        Assert.Equal(new NowPlayingHero(string.Format(l.Schedule.Hero.MusicStartsAt, "21:30"),
                string.Format(l.Schedule.Hero.InTimeRemaining, presenter.Duration(new TimeSpan(2, 25, 0)))),
            presenter.Hero(Program(("22:00", "23:00"), ("21:30", "22:00")), 2, 0, false));
        // Nothing more today: tomorrow's first start, with its label.
        Assert.Equal(new NowPlayingHero(l.Schedule.Hero.NextBroadcastTitle,
                string.Format(l.Schedule.Hero.NextBroadcastFormat, l.Shell.Common.Tomorrow, "08:00", "Dinner")),
            presenter.Hero(Program(("08:00", "10:00")), 2, 0, false));
        // With no block and no zone heard, the hero reads as quiet hours.
        Assert.Equal(new NowPlayingHero(l.Schedule.Hero.QuietHours, l.Schedule.Hero.NoMoreToday), presenter.Hero(Program(), 2, 0, false));
    }

    [Fact]
    public void Health_checks_rank_block_over_offline_over_silent_zones_and_failed_over_pending()
    {
        var loc = English();
        var t = loc.Current.Player.DeviceHealth.System;
        var presenter = new SystemPresenter(loc, Evening);
        var now = Evening.GetUtcNow();
        ZoneAudioHealth Zone(string name, ZoneAudioState state) => new(Guid.NewGuid(), name, "USB Audio", "", state);
        // Every report is dated from the fixed clock: the connection change 7 minutes ago and the
        // last sync 90 minutes ago. These become the 7 minutes and, truncated, the one hour
        // checked below.
        DeviceHealth Health(HealthLevel level, ConnectionHealth connection, PlaybackBlockReason block, DownloadHealth downloads,
            bool reached = true, params ZoneAudioHealth[] zones) =>
            new(level, connection, now.AddMinutes(-7), zones, downloads, now.AddMinutes(-90), reached, block, true);

        // No report yet: four neutral checks, the content one linking to Downloads.
        var checking = presenter.Status(null);
        Assert.Equal(t.StatusCheckingTitle, checking.Title);
        Assert.All(checking.Checks, c => Assert.Equal(SystemTone.Neutral, c.Tone));
        // The four checks are, in order, connection, zones, files and last sync, as the later
        // asserts index them.
        Assert.Equal([ActivityLink.None, ActivityLink.None, ActivityLink.Downloads, ActivityLink.None], checking.Checks.Select(c => c.Link));

        var ready = Zone("Main Floor", ZoneAudioState.Ready);
        var silent = Zone("Terrace", ZoneAudioState.DeviceMissing);
        // The block decides the headline even while the report also shows an offline connection
        // and a silent zone.
        var blocked = presenter.Status(Health(HealthLevel.Problem, ConnectionHealth.Lost, PlaybackBlockReason.SubscriptionExpired, new(0, 0), true, ready, silent));
        Assert.Equal((SystemTone.Bad, t.StatusBlockedTitle, t.StatusBlockedSubscriptionDesc), (blocked.Tone, blocked.Title, blocked.Text));
        // Offline 7 minutes; the sync that reached the server warns while offline.
        Assert.Equal([(string.Format(t.CheckDisconnectedFormat, 7), SystemTone.Bad), (string.Format(t.CheckZonesMissingOneFormat, 1), SystemTone.Bad),
                (t.CheckFilesReady, SystemTone.Ok), (string.Format(loc.Current.Player.Sync.TimeAgo.HourFormat, 1), SystemTone.Warning)],
            blocked.Checks.Select(c => (c.Value, c.Tone)));

        // The same report without the block makes the connection the headline.
        var offline = presenter.Status(Health(HealthLevel.Problem, ConnectionHealth.Lost, PlaybackBlockReason.None, new(0, 0), true, ready, silent));
        Assert.Equal(t.StatusConnectionTitle, offline.Title);
        // Once connected, the silent zone leads even with downloads outstanding, and the text
        // names the missing device.
        var zoneSilent = presenter.Status(Health(HealthLevel.Problem, ConnectionHealth.Connected, PlaybackBlockReason.None, new(2, 5), true, ready, silent));
        Assert.Equal((string.Format(t.StatusZoneSilentFormat, "Terrace"), string.Format(t.StatusDeviceMissingFormat, "USB Audio")), (zoneSilent.Title, zoneSilent.Text));
        // Failed downloads outrank pending ones; a sync that did not reach the server warns.
        var failed = presenter.Status(Health(HealthLevel.Warning, ConnectionHealth.Connected, PlaybackBlockReason.None, new(2, 5), false, ready));
        Assert.Equal(SystemTone.Warning, failed.Tone);
        Assert.Equal((SystemTone.Warning, ActivityLink.Downloads), (failed.Checks[2].Tone, failed.Checks[2].Link));
        Assert.Equal(failed.Title, failed.Checks[2].Value);
        Assert.Equal(SystemTone.Warning, failed.Checks[3].Tone);
        var healthy = presenter.Status(Health(HealthLevel.Healthy, ConnectionHealth.Connected, PlaybackBlockReason.None, new(0, 0), true, ready, ready));
        Assert.Equal(SystemTone.Ok, healthy.Tone);
        Assert.All(healthy.Checks, c => Assert.Equal(SystemTone.Ok, c.Tone));
    }

    [Fact]
    public void Activity_feed_folds_tracks_and_announcements_groups_days_and_filters()
    {
        var loc = English();
        var presenter = new ActivityPresenter(loc, Evening);
        var now = Evening.GetUtcNow();
        var welcome = Guid.NewGuid();
        // Newest first, as the feed store gives them.
        ActivityFeedEvent[] events =
        [
            new(now.AddMinutes(-1), ActivityEventType.TrackPlayed, "Late Table", "Artist", "Terrace"),
            new(now.AddMinutes(-4), ActivityEventType.TrackPlayed, "Harbour Walk", "Artist", "Terrace"),
            new(now.AddMinutes(-10), ActivityEventType.AnnouncementPlayed, "Welcome", ZoneName: "Main Floor", AnnouncementId: welcome),
            new(now.AddMinutes(-10).AddSeconds(-2), ActivityEventType.AnnouncementPlayed, "Welcome", ZoneName: "Terrace", AnnouncementId: welcome),
            new(now.AddMinutes(-20), ActivityEventType.AnnouncementNoFile, "Welcome", ZoneName: "Terrace", AnnouncementId: welcome),
            new(now.AddMinutes(-35), ActivityEventType.AnnouncementNoFile, "Welcome", ZoneName: "Terrace", AnnouncementId: welcome),
            new(now.AddDays(-1), ActivityEventType.AppStarted),
        ];
        // An empty set means no run is opened.
        var none = new HashSet<string>();

        var all = presenter.Feed(events, ActivityFilter.All, null, 0, none);
        // Two days, today first; the two tracks are one run, the one announcement in two zones one
        // row, the two misses one row.
        Assert.Equal(2, all.Groups.Count);
        var today = all.Groups[0].Rows;
        Assert.Equal(3, today.Count);
        // A folded run lists no items until its key is in the opened set.
        Assert.True(today[0].IsRun && !today[0].IsExpanded && today[0].Items.Count == 0);
        Assert.Equal("Main Floor, Terrace", today[1].Zone);
        Assert.Single(all.Groups[1].Rows);
        // The two misses count as one problem, because they form a single row.
        Assert.Equal(1, all.ProblemCount);

        // An opened run lists its tracks.
        var opened = presenter.Feed(events, ActivityFilter.All, null, 0, new HashSet<string> { today[0].Key });
        Assert.Equal(2, opened.Groups[0].Rows[0].Items.Count);

        // Playback keeps the tracks apart and drops the misses and the start; Problems keeps the
        // misses; Device keeps the start.
        Assert.Equal(3, presenter.Feed(events, ActivityFilter.Playback, null, 0, none).Groups.Single().Rows.Count);
        Assert.Single(presenter.Feed(events, ActivityFilter.Problems, null, 0, none).Groups.Single().Rows);
        Assert.Single(presenter.Feed(events, ActivityFilter.Device, null, 0, none).Groups.Single().Rows);
        // The first four events hold no misses, so the Problems filter is empty and that emptiness
        // is flagged as good.
        var emptyProblems = presenter.Feed(events[..4], ActivityFilter.Problems, null, 0, none);
        Assert.True(emptyProblems.EmptyIsGood && !emptyProblems.HasRows);
    }

    [Fact]
    public void Schedule_rows_split_live_from_paused_and_expired_and_mark_the_block_on_now()
    {
        var loc = English();
        var s = loc.Current.Player.Schedule.Schedule;
        var presenter = new SchedulePresenter(loc, Evening);
        Guid zone = Guid.NewGuid(), other = Guid.NewGuid();
        CachedScheduleBlock Block(string label, string start, string end, Guid? zoneId = null, bool active = true, string? until = null) =>
            new() { Id = Guid.NewGuid(), ZoneId = zoneId ?? zone, PlaylistId = Guid.NewGuid(), PlaylistName = "Lounge", Label = label,
                StartTime = start, EndTime = end, IsActive = active, DateUntil = until };
        var data = new ScheduleProgramData(
        [
            Block("Lunch", "12:00", "14:00"), Block("Dinner", "18:00", "22:00"), Block("Late", "22:00", "02:00"),
            Block("Paused", "09:00", "11:00", active: false), Block("Summer", "09:00", "11:00", until: "2026-09-30"),
            Block("Elsewhere", "18:00", "22:00", other),
        ], [], null, new Dictionary<Guid, PlaylistContent>());

        var view = presenter.Blocks(data, zone);
        // The count is five: every block of the zone, live or off. Elsewhere belongs to the other
        // zone and is left out.
        Assert.Equal(string.Format(s.ZoneBlockCountFormat, 5), view.Count);
        Assert.Equal(["Lunch", "Dinner", "Late"], view.Live.Select(c => c.Name));
        // At 19:05 only Dinner, from 18:00 to 22:00, is on now. Late starts at 22:00.
        Assert.Equal([false, true, false], view.Live.Select(c => c.IsNow));
        // Late runs from 22:00 to 02:00, past midnight, so it ends the next day.
        Assert.True(view.Live.Single(c => c.Name == "Late").EndsNextDay);
        Assert.Equal(string.Format(s.DisabledGroupFormat, 2), view.OffHeader);
        // Paused is off because it is inactive. Summer is off because its DateUntil lies before
        // the fixed clock's day.
        Assert.Equal(["Paused", "Summer"], view.Off.Select(c => c.Name).Order());
        Assert.All(view.Off, c => Assert.True(c.IsOff));

        // The week: seven days from Monday, today marked; a zone without blocks is empty.
        var week = presenter.Week(data, zone, presenter.Hours(null, true));
        Assert.Equal(7, week.Days.Count);
        // Index 4 is the clock's day counted from a Monday start.
        Assert.Equal(4, week.Days.ToList().FindIndex(d => d.IsToday));
        Assert.True(presenter.Blocks(data, Guid.NewGuid()).IsEmpty);
    }
}
