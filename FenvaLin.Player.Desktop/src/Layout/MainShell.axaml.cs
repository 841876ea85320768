using System;
using System.Linq;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Threading;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia.Pages;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Activity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using FenvaLin.Player.Host.Playback;
using FenvaLin.Player.Host.Shell;

namespace FenvaLin.Player.Desktop.Layout;

public partial class MainShell : UserControl
{
    private Button? _activeTab;
    // Remembered so a language switch can rebuild the active page — that re-resolve is
    // what flips every XAML-bound text on it.
    private Func<UserControl>? _activeFactory;

    // The last density the fit settled on — kept from one measure pass to the next so the
    // fit has memory of where it was.
    private NavDensity _navDensity = NavDensity.Full;
    private readonly ILocalizationService _loc;
    private readonly ISyncService _sync;
    private readonly PlayerLifecycleService _player;
    private readonly FenvaLin.Player.Core.Mqtt.IMqttService _mqtt;
    private readonly ConnectionWatch _connection;
    private readonly DeviceNames _names;
    private readonly PlayerEventBus _bus;
    private readonly DeviceEventLog _events;
    private readonly PlaybackBlockState _playbackBlock;
    private readonly Microsoft.Extensions.Logging.ILogger<MainShell> _logger;
    private readonly FenvaLin.Player.UI.Avalonia.ViewModels.OnSiteControlViewModel? _control;
    private readonly Avalonia.Threading.DispatcherTimer _heartbeatTimer;

    public MainShell()
    {
        InitializeComponent();
        _loc = App.Services.GetRequiredService<ILocalizationService>();
        _sync = App.Services.GetRequiredService<ISyncService>();
        _player = App.Services.GetRequiredService<PlayerLifecycleService>();
        _mqtt = App.Services.GetRequiredService<FenvaLin.Player.Core.Mqtt.IMqttService>();
        _connection = App.Services.GetRequiredService<ConnectionWatch>();
        _names = App.Services.GetRequiredService<DeviceNames>();
        _bus = App.Services.GetRequiredService<PlayerEventBus>();
        _events = App.Services.GetRequiredService<DeviceEventLog>();
        _playbackBlock = App.Services.GetRequiredService<PlaybackBlockState>();
        _logger = App.Services.GetRequiredService<Microsoft.Extensions.Logging.ILoggerFactory>()
            .CreateLogger<MainShell>();
        // OnSiteControl is optional — null when the module is absent.
        _control = App.Services.GetService<FenvaLin.Player.UI.Avalonia.ViewModels.OnSiteControlViewModel>();
        // Initial paint of labels, brand, connection badge and subscription banner, which later
        // events only refresh; every service field must already be resolved because RefreshLabels
        // reads them.
        RefreshLabels();
        // LayoutUpdated fires after every layout pass, including the passes that FitBrandLine's
        // own MaxWidth and class changes cause, so the fit settles over several passes.
        NavRow.LayoutUpdated += (_, _) => FitBrandLine();
        _loc.LanguageChanged += OnLanguageChanged;
        _sync.OnSyncDataChanged += OnSyncDataChanged;
        _mqtt.ConnectionStateChanged += OnMqttStateChanged;
        _names.Changed += OnNamesChanged;
        _bus.AnnouncementStarted += OnAnnouncementStarted;
        _bus.AnnouncementEnded += OnAnnouncementEnded;
        _bus.PrayerStarted += OnPrayerStarted;
        _bus.PrayerEnded += OnPrayerEnded;
        _bus.TabRequested += OnTabRequested;
        _events.Changed += OnDeviceEventsChanged;
        // Paints the current open count, since Changed only reports later changes.
        RefreshActivityBadge();
        _playbackBlock.Changed += OnPlaybackBlockChanged;
        // Connection uptime is relative time — it goes stale the moment it is painted,
        // so a once-a-second clock repaints the badge.
        _heartbeatTimer = new Avalonia.Threading.DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        // DispatcherTimer ticks on the UI thread, so no Post is needed here.
        _heartbeatTimer.Tick += (_, _) => RefreshConnectionBadge();
        // The same clock drives the on-site control's second: idle relock and lockout end.
        if (_control is not null) _heartbeatTimer.Tick += (_, _) => _control.Tick();
        _heartbeatTimer.Start();
        DetachedFromVisualTree += (_, _) =>
        {
            _loc.LanguageChanged -= OnLanguageChanged;
            _sync.OnSyncDataChanged -= OnSyncDataChanged;
            _mqtt.ConnectionStateChanged -= OnMqttStateChanged;
            _names.Changed -= OnNamesChanged;
            _bus.AnnouncementStarted -= OnAnnouncementStarted;
            _bus.AnnouncementEnded -= OnAnnouncementEnded;
            _bus.TabRequested -= OnTabRequested;
            _events.Changed -= OnDeviceEventsChanged;
            // Handlers are detached here only for as long as the shell sits in the visual tree;
            // every source they came from outlives the shell.
            _bus.PrayerStarted -= OnPrayerStarted;
            _bus.PrayerEnded -= OnPrayerEnded;
            _playbackBlock.Changed -= OnPlaybackBlockChanged;
            _heartbeatTimer.Stop();
            // Tear down the active page's handlers + pollers — see SetPage.
            SetPage(null);
        };
        // On this first call _activeTab is still null, so SwitchTo also locks the on-site control
        // session before the home page is shown.
        SwitchTo(() => new HomePage(), TabNowPlaying);
    }

    private void OnAnnouncementStarted(string name)
    {
        Dispatcher.UIThread.Post(() =>
        {
            try
            {
                var a = _loc.Current.Player.Announcement.Announcement;
                // A blank or whitespace name shows the localized fallback instead of an empty
                // suffix.
                var shown = string.IsNullOrWhiteSpace(name) ? a.AnnouncementFallback : name;
                AnnouncementBannerText.Text = $"{a.PlayingNow} - {shown}";
                AnnouncementBanner.IsVisible = true;
            }
            catch (Exception ex) { _logger.LogDebug(ex, "Announcement banner show failed"); }
        });
    }

    private void OnAnnouncementEnded()
    {
        Dispatcher.UIThread.Post(() =>
        {
            AnnouncementBanner.IsVisible = false;
            AnnouncementBannerText.Text = "";
        });
    }

    private void OnPlaybackBlockChanged()
    {
        Dispatcher.UIThread.Post(UpdateSubscriptionBanner);
    }

    private void UpdateSubscriptionBanner()
    {
        try
        {
            var banner = PlaybackBlockBanner.For(_playbackBlock.Reason, _loc);
            if (banner is { } b)
            {
                SubscriptionBannerText.Text = b.Title;
                SubscriptionBannerHintText.Text = b.Hint;
            }
            // Hidden when the block reason yields no banner; the old text stays but is not shown.
            SubscriptionBanner.IsVisible = banner != null;
        }
        catch (Exception ex) { _logger.LogDebug(ex, "Playback block banner update failed"); }
    }

    private void OnPrayerStarted(string name, int resumeAfter)
    {
        Dispatcher.UIThread.Post(() =>
        {
            try
            {
                var fmt = _loc.Current.Player.Playback.Floating.PrayerDuckingFormat;
                // A format string that does not match its two arguments throws FormatException,
                // which the catch below logs while the banner stays as it was.
                PrayerBannerText.Text = string.Format(
                    fmt, FenvaLin.Player.UI.Avalonia.ViewModels.PrayerNameCatalog.Localized(_loc, name), resumeAfter);
                PrayerBanner.IsVisible = true;
            }
            catch (Exception ex) { _logger.LogDebug(ex, "Prayer banner show failed"); }
        });
    }

    private void OnPrayerEnded()
    {
        Dispatcher.UIThread.Post(() =>
        {
            PrayerBanner.IsVisible = false;
            PrayerBannerText.Text = "";
        });
    }

    private void SwitchTo(Func<UserControl> factory, Button trigger)
    {
        // Leaving a tab locks the on-site control session. Only when actually
        // leaving — re-selecting the active tab keeps the session running.
        if (!ReferenceEquals(trigger, _activeTab)) _control?.Lock();

        _activeFactory = factory;
        // The page is built and swapped before the highlight moves.
        SetPage(factory());

        _activeTab?.Classes.Remove("active");
        trigger.Classes.Add("active");
        _activeTab = trigger;
    }

    // Swap the page, disposing the page being replaced — otherwise its DataContext
    // view-model (and any pollers it owns) outlives its control. IDisposable is the
    // lifecycle hook; safe here because it only ever runs on the UI thread.
    private void SetPage(UserControl? page)
    {
        // Only a DataContext that implements IDisposable is disposed; a failure is logged and the
        // swap goes ahead anyway.
        if (PageHost.Content is Control old && old.DataContext is IDisposable d)
        {
            try { d.Dispose(); }
            catch (Exception ex) { _logger.LogWarning(ex, "Outgoing page view-model dispose failed"); }
        }
        PageHost.Content = page;
    }

    private void OnTabNowPlaying(object? sender, RoutedEventArgs e) => SwitchTo(() => new HomePage(), TabNowPlaying);
    private void OnTabSchedule(object? sender, RoutedEventArgs e) => SwitchTo(() => new SchedulePage(), TabSchedule);
    private void OnTabDownloads(object? sender, RoutedEventArgs e) => SwitchTo(() => new DownloadsPage(), TabDownloads);
    private void OnTabActivity(object? sender, RoutedEventArgs e) => SwitchTo(() => new ActivityPage(), TabActivity);
    private void OnTabSystem(object? sender, RoutedEventArgs e) => SwitchTo(() => new SystemPage(), TabSystem);

    // The event log changed — that can happen with nobody on the Activity tab, and the
    // badge count is the only signal that something needs looking at.
    private void OnDeviceEventsChanged() =>
        Dispatcher.UIThread.Post(RefreshActivityBadge);

    private void RefreshActivityBadge()
    {
        // Counts open events only, so zero hides the badge entirely.
        var open = _events.Snapshot().Count(e => e.IsOpen);
        TabActivityBadge.IsVisible = open > 0;
        // Invariant culture keeps the digits the same in every UI language.
        TabActivityBadgeText.Text = open.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    private void OnTabRequested(PlayerTab tab)
    {
        // The bus can fire off the UI thread.
        Dispatcher.UIThread.Post(() =>
        {
            // Any tab other than Downloads opens System.
            if (tab == PlayerTab.Downloads) SwitchTo(() => new DownloadsPage(), TabDownloads);
            else SwitchTo(() => new SystemPage(), TabSystem);
        });
    }

    // Custom frameless title bar — drag to move; double-click to toggle max/restore.
    private void OnTitleBarPressed(object? sender, Avalonia.Input.PointerPressedEventArgs e)
    {
        if (Avalonia.Controls.TopLevel.GetTopLevel(this) is not Window w)
            return;
        // A double-click toggles the window state and returns before BeginMoveDrag could take the
        // second press.
        if (e.ClickCount == 2)
        {
            w.WindowState = w.WindowState == Avalonia.Controls.WindowState.Maximized
                ? Avalonia.Controls.WindowState.Normal
                : Avalonia.Controls.WindowState.Maximized;
            e.Handled = true;
            return;
        }
        // Only the left button starts a drag, so other buttons fall through unhandled.
        if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
        {
            w.BeginMoveDrag(e);
            e.Handled = true;
        }
    }

    // Manual "sync now" — handed to the player lifecycle service.
    private void OnSyncClicked(object? sender, RoutedEventArgs e)
    {
        _player.RequestSync();
    }

    private void OnLanguageChanged(object? sender, LanguageChangedEventArgs e)
    {
        Dispatcher.UIThread.Post(() =>
        {
            _logger.LogInformation("MainShell.OnLanguageChanged: {Old} -> {New}",
                e.OldLanguage, e.NewLanguage);
            try { RefreshLabels(); }
            catch (Exception ex) { _logger.LogError(ex, "RefreshLabels failed"); }
            // Rebuild the active page so its XAML-bound text picks up the new language.
            try
            {
                if (_activeFactory != null)
                {
                    // Goes through SetPage, not SwitchTo, so the old page's view-model is disposed
                    // while the session lock and tab highlight stay as they are.
                    SetPage(_activeFactory());
                }
            }
            catch (Exception ex) { _logger.LogError(ex, "Active page rebuild failed"); }
        });
    }

    private void OnMqttStateChanged(object? sender, bool connected)
    {
        // The connected flag is not read; the badge takes its state from ConnectionWatch when
        // RefreshLabels repaints it.
        Dispatcher.UIThread.Post(RefreshLabels);
    }

    private void OnSyncDataChanged(string reason)
    {
        // Only the reasons that change something the shell paints (zones, organization
        // name); every other sync callback is ignored on purpose.
        if (reason is not ("zones" or "cache-hydrated" or "sync-completed"))
        {
            return;
        }
        Dispatcher.UIThread.Post(RefreshLabels);
    }

    // The tenant name arriving is what re-pins a brand that FitBrandLine had already
    // compressed around the device serial — only a repaint does that.
    private void OnNamesChanged() => Dispatcher.UIThread.Post(RefreshLabels);

    // The brand block claims what its tabs and actions have left, leaving the rest for
    // the device text to truncate.
    private void FitBrandLine()
    {
        // DesiredSize comes from the last measure pass, so this fits against the tabs as they were
        // last measured.
        var tabs = NavTabs.Children.Sum(tab => tab.DesiredSize.Width);
        var actions = NavActions.DesiredSize.Width;
        var tabCount = NavTabs.Children.Count;

        // Density first, width second.
        _navDensity = ApplyDensity(ShellBrand.DensityFor(
            NavRow.Bounds.Width,
            ShellBrand.FullTabsWidth(tabs, tabCount, _navDensity),
            tabCount, actions));

        // The tabs were measured at the previous density; a changed class re-measures them, and
        // the next LayoutUpdated runs the fit again.
        var width = ShellBrand.LineWidth(NavRow.Bounds.Width, tabs, actions);

        // MaxWidth clamps the brand's desired size.
        BrandLine.MaxWidth = width;

        // The device text owns its share; with no tenant name there is nothing to split.
        BrandDeviceText.MaxWidth = string.IsNullOrEmpty(BrandTenantText.Text)
            ? width
            : ShellBrand.DeviceShare(width);
    }

    private NavDensity ApplyDensity(NavDensity density)
    {
        // Tight padding applies to both Tight and Bare.
        NavTabs.Classes.Set("tight", density != NavDensity.Full);
        // Bare hides the tab icons on top of the tight padding.
        NavTabs.Classes.Set("bare", density == NavDensity.Bare);
        return density;
    }

    private void RefreshLabels()
    {
        var t = _loc.Current.Player.Shell.Tabs;
        TabNowPlayingText.Text = t.NowPlaying;
        TabScheduleText.Text   = t.Schedule;
        TabDownloadsText.Text  = t.Downloads;
        TabActivityText.Text   = t.Activity;
        TabSystemText.Text     = t.System;

        // Name each tab button for UI automation.
        AutomationProperties.SetName(TabNowPlaying, t.NowPlaying);
        AutomationProperties.SetName(TabSchedule, t.Schedule);
        AutomationProperties.SetName(TabDownloads, t.Downloads);
        AutomationProperties.SetName(TabActivity, t.Activity);
        AutomationProperties.SetName(TabSystem, t.System);

        var brand = ShellBrand.For(_names.Organization, _names.DisplayDevice);
        BrandTenantText.Text = brand.Host;
        BrandDeviceText.Text = brand.Device;
        // Host and device are joined with no separator added here.
        ToolTip.SetTip(BrandLine, brand.Host + brand.Device);
        FitBrandLine();

        RefreshConnectionBadge();

        ToolTip.SetTip(SyncButton, _loc.Current.Player.Shell.Shell.SyncTooltip);
        AutomationProperties.SetName(SyncButton, _loc.Current.Player.Shell.Shell.SyncTooltip);
        UpdateSubscriptionBanner();
    }

    private void RefreshConnectionBadge()
    {
        var c = _loc.Current.Player.Sync.Connection;
        var activity = _loc.Current.Player.DeviceHealth.Activity;

        // The clock decides the suffix on every pass; the connected timestamp alone
        // decides whether the badge reads connected.
        var connectedSince = _connection.ConnectedSince();
        // With no connected timestamp the suffix is empty and the badge reads disconnected.
        var connectedFor = connectedSince is { } since
            ? ConnectionBadge.Elapsed(DateTimeOffset.UtcNow - since,
                activity.DaysShortFormat, activity.HoursShortFormat, activity.MinutesShortFormat,
                activity.SecondsShortFormat)
            : "";
        var badge = ConnectionBadge.For(connectedSince.HasValue,
            c.Connected, c.Disconnected, connectedFor);
        ConnectionBadgeText.Text = badge.Label;
        // The "off" class swaps the pill, its dot and its text to the error brushes.
        ConnectionPill.Classes.Set(ConnectionBadge.OffClass, !badge.Connected);
    }
}
