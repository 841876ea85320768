using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Core.Update;
using FenvaLin.Player.Desktop;
using FenvaLin.Player.Desktop.Layout;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Localization;
using FenvaLin.Player.Tests.Support;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Pages;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Tests;

/// <summary>
/// The program's start. The headless application is the desktop App (Support/DesktopStart),
/// so App.Services is what Bootstrap.Build made. Other tests point AppHost at providers of their
/// own, so each test here points it back, as App's start does.
/// </summary>
public class DesktopStartTests
{
    public DesktopStartTests() => AppHost.Initialize(App.Services);

    [AvaloniaFact]
    public void Bootstrap_provider_resolves_what_the_window_and_shell_resolve()
    {
        var services = App.Services;

        // MainWindow, MainShell, App and the tray.
        foreach (var type in new[]
        {
            typeof(IPairingService), typeof(ILoggerFactory), typeof(PlayerLifecycleService),
            typeof(ILocalizationService), typeof(ISyncService), typeof(IMqttService), typeof(ConnectionWatch),
            typeof(DeviceNames), typeof(PlayerEventBus), typeof(DeviceEventLog), typeof(PlaybackBlockState),
            typeof(IThemeService), typeof(IAutostartService), typeof(UpdateViewModel), typeof(UpdateStateService),
            typeof(UpdateCoordinator), typeof(IOptions<PlayerConfig>),
        })
        {
            Assert.NotNull(services.GetRequiredService(type));
        }

        // The UI and the singletons share one sync service and one localization service.
        using var scope = services.CreateScope();
        Assert.Same(services.GetRequiredService<ISyncService>(), scope.ServiceProvider.GetRequiredService<ISyncService>());
        Assert.Same(services.GetRequiredService<ILocalizationService>(), scope.ServiceProvider.GetRequiredService<ILocalizationService>());

        // The start's settings reached the core: the data folders of this run.
        var config = services.GetRequiredService<IOptions<PlayerConfig>>().Value;
        Assert.Equal(Path.Combine(DesktopStart.Folder, "data"), config.Download.DataDirectory);
        Assert.True(File.Exists(Path.Combine(DesktopStart.Folder, "db", "fenvalin-player.db")));
        // Wired last by Bootstrap: the update check can ask whether music plays.
        Assert.False(services.GetRequiredService<UpdateStateService>().IsPlaybackActiveProvider?.Invoke());
    }

    [AvaloniaFact]
    public void Window_pairing_page_and_every_tab_open_without_a_XAML_error()
    {
        // A new device: the window routes to the pairing page.
        var window = new MainWindow();
        window.Show();
        Dispatcher.UIThread.RunJobs();
        Assert.IsType<PairingPage>(window.FindControl<ContentControl>("RootHost")!.Content);
        window.Close();

        foreach (var open in new Func<Control>[]
        {
            () => new MainShell(), () => new HomePage(), () => new SchedulePage(), () => new DownloadsPage(),
            () => new ActivityPage(), () => new SystemPage(),
        })
        {
            var host = new Window { Content = open() };
            host.Show();
            Dispatcher.UIThread.RunJobs();
            Assert.NotNull(host.Content);
            host.Close();
            Dispatcher.UIThread.RunJobs();
        }
    }
}
