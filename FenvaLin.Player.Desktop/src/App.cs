using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Localization;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using FenvaLin.Player.Desktop.Layout;
using FenvaLin.Player.Desktop.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace FenvaLin.Player.Desktop;

/// <summary>
/// Avalonia application entry point for Desktop.
/// Pattern:
///   <c>Avalonia.Application</c> + <c>IClassicDesktopStyleApplicationLifetime</c>,
///   plus tray / macOS app menu and Services-driven bootstrap.
/// </summary>
public class App : Application
{
    /// <summary>Root DI container built after desktop lifetime starts.</summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>
    /// Gate for deferred launches; opened once the desktop lifetime is set up.
    /// </summary>
    internal static readonly LaterLaunchGate LaterLaunches = new();

    /// <summary>
    /// One second longer than the check-out's own default timeout, so check-out normally gives up
    /// by itself before the exit stops waiting for it.
    /// </summary>
    private static readonly TimeSpan ShutdownWait = DeviceCheckinService.DefaultCheckoutTimeout + TimeSpan.FromSeconds(1);

    private TrayMenu? _tray;
    private MacAppMenu? _macMenu;
    // true when the app was started with --background: the main window then stays hidden and only
    // the tray is shown.
    private bool _startedInBackground;

    // Flags an intentional quit so the tray "Quit" and the update restart are not swallowed by the
    // minimise-to-tray-on-close behaviour.
    private bool _isQuitting;

    // One window for the whole lifetime, so a background player's audio and sync state can never
    // be torn down by a UI swap.
    private MainWindow? _mainWindow;

    public override void Initialize()
    {
        // Services are built only in OnFrameworkInitializationCompleted, so nothing here may resolve
        // App.Services.
        AvaloniaXamlLoader.Load(this);
        if (OperatingSystem.IsMacOS())
        {
            // Native app menu (About / Quit) - absent otherwise and the app has no way to be closed.
            // Built off Services: the bar must exist before any window opens.
            _macMenu = new MacAppMenu(QuitApp);
            // Attached in Initialize, before any window exists. Localize runs later, once Services
            // is available.
            _macMenu.AttachTo(this);
        }
    }

    public override void OnFrameworkInitializationCompleted()
    {
        InitializeServices();

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            SetUpDesktopLifetime(desktop);
        }

        base.OnFrameworkInitializationCompleted();
    }

    private static void InitializeServices()
    {
        try
        {
            Services = Bootstrap.Build();
            AppHost.Initialize(Services);

            var logger = Services.GetRequiredService<ILoggerFactory>().CreateLogger("Startup");
            logger.LogInformation("FenvaLin Player Desktop - DI bootstrap complete");

            // ThemeService resolves & applies the saved theme preference. A failure here must NOT
            // block startup.
            try { Services.GetRequiredService<IThemeService>().Initialize(); }
            catch (Exception ex) { logger.LogWarning(ex, "[Theme] Initialize failed - staying on default"); }

            // Like ThemeService, an autostart failure must not block startup - the player keeps
            // running and the registration is left as is.
            try { Services.GetRequiredService<IAutostartService>().Initialize(); }
            catch (Exception ex) { logger.LogWarning(ex, "[Autostart] Initialize failed - registration left as is"); }

            // Logs where downloads and the database live, for support reports.
            LogDataPaths(logger);
        }
        catch (Exception ex)
        {
            Log.Fatal(ex, "Bootstrap failed");
            // Rethrown so a broken container stops startup. The static Serilog logger is used
            // because the DI logger may never have been built.
            throw;
        }
    }

    private static void LogDataPaths(ILogger logger)
    {
        try
        {
            var player = Services.GetRequiredService<Microsoft.Extensions.Options.IOptions<Core.Configuration.PlayerConfig>>().Value;
            var dataDir = player.Download.DataDirectory;
            var dbPath = player.DbPath;
            logger.LogInformation(
                "Data directories  ·  Downloads: {DataDir}  ·  DB: {Db}  ·  Executable: {Exe}",
                string.IsNullOrEmpty(dataDir) ? "(default)" : dataDir,
                string.IsNullOrEmpty(dbPath) ? "(default - alongside downloads)" : dbPath,
                Environment.ProcessPath ?? AppContext.BaseDirectory);
        }
        catch (Exception ex)
        {
            // Debug level, because the summary is purely informational and must not alarm on
            // failure.
            logger.LogDebug(ex, "Data-path summary failed");
        }
    }

    private void SetUpDesktopLifetime(IClassicDesktopStyleApplicationLifetime desktop)
    {
        // The window is hidden rather than closed, so the process only ends on an explicit shutdown.
        desktop.ShutdownMode = ShutdownMode.OnExplicitShutdown;
        desktop.Exit += OnDesktopExit;

        _mainWindow = new MainWindow();
        _mainWindow.Closing += OnMainWindowClosing;
        HandOverMainWindow(desktop);
        HookUpdateRestart();

        if (_macMenu is not null)
        {
            // Same rule as the tray below: a chrome failure - here a missing localized string - must
            // degrade to the English menu rather than abort startup.
            Try("macOS app menu localization failed - falling back to English", LogLevel.Warning, () => _macMenu.Localize(Services));
        }

        // Failure here degrades to "no tray" rather than aborting startup.
        Try("Tray icon setup failed - continuing without one", LogLevel.Warning, () =>
        {
            _tray = new TrayMenu(this, Services, ShowMainWindow, QuitApp);
            _tray.Build();
        });

        // Re-opening the already-running app (e.g. from the Dock) fires Activated, so it is the
        // place for an app that has parked everything in the tray to get its window back.
        Try("Activatable lifetime hook failed - dock re-open will not restore the window", LogLevel.Debug, () =>
        {
            if (this.TryGetFeature<IActivatableLifetime>() is { } activatable)
            {
                activatable.Activated += (_, e) =>
                {
                    // Only a Reopen brings the window back. Other activation kinds leave it
                    // hidden.
                    if (e.Kind == ActivationKind.Reopen) ShowMainWindow();
                };
            }
        });

        // Opened last, once the window, tray and activation hook exist, so a deferred launch only
        // reaches a fully wired app. The invoke delegates are marshalled onto the UI thread.
        LaterLaunches.Open(
            async invoke => await Avalonia.Threading.Dispatcher.UIThread.InvokeAsync(invoke),
            ShowMainWindow);
    }

    private void HandOverMainWindow(IClassicDesktopStyleApplicationLifetime desktop)
    {
        // A normal start hands the window to the lifetime. A --background start leaves MainWindow
        // unassigned so the window stays hidden; ShowMainWindow assigns it later.
        _startedInBackground = desktop.Args?.Any(static a => string.Equals(a, "--background", StringComparison.OrdinalIgnoreCase)) == true;
        if (!_startedInBackground)
        {
            desktop.MainWindow = _mainWindow!;
            return;
        }

        // Background start: only the tray is shown.
        var startupLogger = Services.GetRequiredService<ILoggerFactory>().CreateLogger("Startup");
        startupLogger.LogInformation("[Startup] --background: main window stays hidden, tray only");

        // The stack is a diagnostic for a start that was background but raised Opened anyway.
        _mainWindow!.Opened += (_, _) => startupLogger.LogDebug(
            "[Startup] Main window opened after a --background start via:\n{Stack}", Environment.StackTrace);
    }

    /// <summary>
    /// Lets the update restart come back in the background when the app was started with
    /// --background and the main window is still hidden.
    /// </summary>
    private void HookUpdateRestart()
    {
        Try("Update view-model hookup failed - restart will reopen the window", LogLevel.Warning, () =>
        {
            var updateVm = Services.GetRequiredService<UpdateViewModel>();
            // The lambda is evaluated when the restart happens, not now. If a background-started
            // player's window has been shown in the meantime, the restart comes back with the
            // window.
            updateVm.RestartInBackground = () => _startedInBackground && _mainWindow?.IsVisible != true;
            // An in-place apply ends the process without the desktop's Exit, so it checks the
            // player out first, within the same bound as OnDesktopExit.
            Services.GetRequiredService<FenvaLin.Player.Core.Update.UpdateCoordinator>().BeforeRestart = () =>
                Services.GetRequiredService<PlayerLifecycleService>().ShutdownAsync().WaitAsync(ShutdownWait);
        });
    }

    /// <summary>
    /// One incidental step of startup must not abort the rest of it - every step degrades to "feature
    /// off" rather than to a dead process.
    /// </summary>
    private static void Try(string failure, LogLevel level, Action step)
    {
        try
        {
            step();
        }
        catch (Exception ex)
        {
            // Try is only called after InitializeServices has succeeded, so Services can be
            // resolved here.
            Services.GetRequiredService<ILoggerFactory>().CreateLogger("Startup").Log(level, ex, failure);
        }
    }

    private void ShowMainWindow()
    {
        if (ApplicationLifetime is not IClassicDesktopStyleApplicationLifetime desktop) return;

        // The lifetime's window wins. _mainWindow covers a background start, where MainWindow is
        // still unassigned.
        var window = desktop.MainWindow ?? _mainWindow;
        if (window is null) return;

        // After a background start MainWindow is still unassigned (see HandOverMainWindow);
        // the first show hands it over.
        desktop.MainWindow ??= window;

        if (!window.IsVisible) window.Show();
        // Show does not undo a minimise, so a window that was minimised before it was hidden needs
        // its state restored as well.
        if (window.WindowState == WindowState.Minimized) window.WindowState = WindowState.Normal;
        window.Activate();
    }

    private void QuitApp()
    {
        // Must be set before Shutdown, which closes the main window. Otherwise OnMainWindowClosing
        // would cancel that close and hide the window, and the quit would stall.
        _isQuitting = true;
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            desktop.Shutdown();
        }
    }

    /// <summary>"Closed = offline": check the player out on every shutdown route - tray Quit,
    /// dock Quit, update restart - so the machine reads offline as soon as the app closes.
    /// A hard kill (force quit, crash, power loss) skips this by design - the backend's
    /// check-in timeout stays the catch-all - and the wait is bounded by the default
    /// check-out timeout plus one second.</summary>
    private void OnDesktopExit(object? sender, ControlledApplicationLifetimeExitEventArgs e)
    {
        try
        {
            // Runs on the thread pool and blocks for at most ShutdownWait. When the wait runs out,
            // Wait returns false without throwing and the exit goes on, so a slow backend can
            // delay quitting but never hang it. A fault inside ShutdownAsync comes out of Wait as
            // an AggregateException and is caught below.
            Task.Run(Services.GetRequiredService<PlayerLifecycleService>().ShutdownAsync).Wait(ShutdownWait);
        }
        catch (Exception ex)
        {
            Services.GetRequiredService<ILoggerFactory>().CreateLogger("Shutdown")
                .LogWarning(ex, "Check-out on exit failed - the backend's check-in timeout will mark the player offline");
        }
    }

    private void OnMainWindowClosing(object? sender, WindowClosingEventArgs e)
    {
        // An explicit Quit (tray menu, dock/Cmd+Q, update restart) must actually close.
        if (_isQuitting) return;

        // A sender that is not a Window is left to close normally.
        if (sender is not Window window) return;

        // Minimize to tray on close: hide instead of destroying so
        // audio + sync state are preserved across visibility transitions.
        e.Cancel = true;
        // A hidden window leaves the on-site controls locked.
        Services.GetService<OnSiteControlViewModel>()?.Lock();
        window.Hide();
    }
}
