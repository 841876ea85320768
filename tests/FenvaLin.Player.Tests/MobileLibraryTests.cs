using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Tests.Support;
using static FenvaLin.Player.Tests.Support.StandInData;
using FenvaLin.Player.UI.Avalonia.Layout;
using FenvaLin.Player.UI.Avalonia.Pages;
using FenvaLin.Player.UI.Avalonia.Pages.Mobile;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using static FenvaLin.Player.Tests.Support.OnSiteControlSupport;
using static FenvaLin.Player.Tests.Support.ShownRoot;

namespace FenvaLin.Player.Tests;

/// <summary>
/// The UI library's mobile flow through RootView — splash, intro, pairing
/// with the backend stand-in, the paired notice and the tab shell — with a head like the example's.
/// </summary>
public class MobileLibraryTests
{
    [AvaloniaFact]
    public void Splash_holds_the_latest_page_until_it_completes_and_a_plain_one_is_replaced_at_once()
    {
        using var player = PlayerHost.Create(null, start: false);
        using (var shown = new ShownRoot(new TestMobileHead(animatedSplash: true)))
        {
            Assert.Same(shown.Head.LaunchView, shown.Current);
            shown.Root.ShowIntro();
            shown.Root.ShowShell();
            Assert.Same(shown.Head.LaunchView, shown.Current);

            // Completed may come from any thread; the last request is shown after it.
            Task.Run(shown.Head.LaunchView.Finish).Wait();
            Assert.IsType<MobileShell>(shown.Current);
            shown.Root.ShowIntro();
            Assert.IsType<IntroMobilePage>(shown.Current);
        }

        using (var shown = new ShownRoot(new TestMobileHead(animatedSplash: false)))
        {
            shown.Root.ShowIntro();
            Assert.IsType<IntroMobilePage>(shown.Current);
        }
    }

    [AvaloniaFact]
    public void Intro_runs_its_three_slides_saves_intro_seen_and_moves_on_to_pairing()
    {
        using var player = PlayerHost.Create(null, start: false);
        var preferences = player.Get<IUiPreferences>();
        preferences.Set(RootView.IntroSeenPreferenceKey, "false");
        using var shown = new ShownRoot(new TestMobileHead());
        shown.Root.ShowIntro();
        var intro = Assert.IsType<IntroMobilePage>(shown.Current);
        var primary = Named(intro, "PrimaryButton");
        var next = primary.Content;

        // Next, Next, then the last slide's own button goes on to pairing.
        Click(primary);
        Assert.Equal(next, primary.Content);
        Click(primary);
        Assert.NotEqual(next, primary.Content);
        Assert.Same(intro, shown.Current);
        Click(primary);
        Assert.IsType<PairingMobilePage>(shown.Current);
        Assert.Equal("true", preferences.Get(RootView.IntroSeenPreferenceKey));

        // Skip leaves at once; a new intro starts on its first slide.
        shown.Root.ShowIntro();
        var again = Assert.IsType<IntroMobilePage>(shown.Current);
        Assert.NotSame(intro, again);
        Assert.Equal(next, Named(again, "PrimaryButton").Content);
        Click(Named(again, "SkipButton"));
        Assert.IsType<PairingMobilePage>(shown.Current);
    }

    [AvaloniaFact]
    public async Task Pairing_shows_the_stand_ins_code_and_once_paired_and_synced_the_paired_notice()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = PlayerHost.Create(backend);
        using var shown = new ShownRoot(new TestMobileHead());
        shown.Root.ShowPairing();
        var page = Assert.IsType<PairingMobilePage>(shown.Current);
        await PlayerHost.WaitUntil(() => page.ViewModel.Code.Length == 6 && Shows(page, page.ViewModel.CodePart2), what: "the code shown");
        Assert.True(Shows(page, page.ViewModel.CodePart1));

        // A second request keeps the page (and its code) that is already up.
        shown.Root.ShowPairing();
        Assert.Same(page, shown.Current);

        await backend.PairAsync(page.ViewModel.Code);
        await PlayerHost.WaitUntil(() => shown.Current is PairedMobilePage, TimeSpan.FromSeconds(25), "the paired notice");
        // Settled by the synced zones (the lifecycle started), not by the 12 s timeout.
        Assert.Equal(2, player.Get<ISyncService>().State.Zones.Count);
        Assert.Equal(1, shown.Head.Paired);
        var paired = (PairedMobilePage)shown.Current!;
        await PlayerHost.WaitUntil(() => Shows(paired, "Demo Organization"), what: "the organisation name");
        Assert.True(Shows(paired, "Main Floor") || Shows(paired, "Terrace"));
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    [AvaloniaFact]
    public async Task Start_on_the_paired_notice_opens_the_tab_shell_on_Now_Playing()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownRoot(new TestMobileHead());
        shown.Root.ShowPaired();
        var paired = Assert.IsType<PairedMobilePage>(shown.Current);

        Click(Named(paired, "StartButton"));
        var shell = Assert.IsType<MobileShell>(shown.Current);
        foreach (var tab in new[] { "Now Playing", "Schedule", "Downloads", "Activity", "System" })
            Assert.True(Shows(shell, tab), tab);
        Assert.Single(Tabs(shell), t => t.IsChecked == true);
        Assert.True(Tabs(shell)[0].IsChecked);
        Assert.NotNull(Find<HomePage>(shell));

        // The shell is built once: a later request shows the same one.
        shown.Root.ShowShell();
        Assert.Same(shell, shown.Current);
    }

    [AvaloniaFact]
    public async Task Schedule_Downloads_and_System_tabs_show_the_stand_ins_data()
    {
        await using var backend = await BackendHost.StartAsync();
        await using var player = await PairedPlayerAsync(backend);
        using var shown = new ShownRoot(new TestMobileHead());
        shown.Root.ShowShell();
        var shell = Assert.IsType<MobileShell>(shown.Current);
        var tabs = Tabs(shell);

        Click(tabs[1]);
        var schedule = Find<ScheduleMobilePage>(shell)!;
        await PlayerHost.WaitUntil(() => Shows(schedule, "All day") && Shows(schedule, "Welcome"), what: "the schedule read");
        Assert.Null(Find<HomePage>(shell));

        Click(tabs[2]);
        var downloads = Find<DownloadsMobilePage>(shell)!;
        await PlayerHost.WaitUntil(() => ((DownloadsViewModel)downloads.DataContext!).DoneCount == "8" && Shows(downloads, "First Light"),
            what: "the eight files local");
        Assert.Null(Find<ScheduleMobilePage>(shell));

        Click(tabs[4]);
        var system = Find<SystemMobilePage>(shell)!;
        await PlayerHost.WaitUntil(() => Shows(system, "Demo Organization") && Shows(system, "Main Floor") && Shows(system, "Terrace"),
            what: "the device card filled");
        Assert.True(tabs[4].IsChecked);
        Assert.False(tabs[2].IsChecked);
        Assert.True(shown.BindingErrors.Count == 0, string.Join("\n", shown.BindingErrors));
    }

    private static List<Avalonia.Controls.Primitives.ToggleButton> Tabs(MobileShell shell) =>
        Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(shell).OfType<Avalonia.Controls.Primitives.ToggleButton>()
            .Where(b => b.Classes.Contains("mobile-tab")).ToList();

    private static T? Find<T>(Control root) where T : Control =>
        Avalonia.VisualTree.VisualExtensions.GetVisualDescendants(root).OfType<T>().FirstOrDefault();
}
