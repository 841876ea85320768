using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Desktop.Layout;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.UI.Avalonia.Pages;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Desktop;

public partial class MainWindow : Window
{
    public MainWindow()
    {
        InitializeComponent();

        // Title-bar drag is handled on the window itself so the hit zone exists whichever page
        // is shown.
        AddHandler(PointerPressedEvent, OnWindowPointerPressed, RoutingStrategies.Direct | RoutingStrategies.Bubble);

        var pairing = App.Services.GetRequiredService<IPairingService>();
        var logger = App.Services.GetRequiredService<ILoggerFactory>().CreateLogger<MainWindow>();

        // Synchronous .GetAwaiter().GetResult() (not .Result) so a failure surfaces as the
        // original exception; a failure falls back to the pairing page.
        bool paired;
        try
        {
            // A constructor cannot await, so this blocks the UI thread until the pairing check
            // returns.
            paired = pairing.IsPairedAsync().GetAwaiter().GetResult();
        }
        catch (Exception ex)
        {
            logger.LogWarning(ex, "IsPairedAsync failed at boot; defaulting to unpaired");
            paired = false;
        }

        logger.LogInformation("Boot routing: paired={Paired}", paired);

        RootHost.Content = paired ? BuildShell() : BuildPairingGate();

        var lifecycle = App.Services.GetRequiredService<PlayerLifecycleService>();
        lifecycle.UnpairRequested += () =>
        {
            // UnpairRequested may fire off the UI thread, so the content swap is
            // marshalled to the UI thread.
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                logger.LogInformation("UnpairRequested → swapping to PairingPage");
                RootHost.Content = BuildPairingGate();
            });
        };

        // The UnpairRequested handler is subscribed before start, so an unpair raised while
        // starting is not missed.
        _ = lifecycle.StartAsync();
    }

    /// <summary>
    /// Custom title bar replaces the native one, so double-click maximize/restore and dragging
    /// are handled here: any press within the 32px chrome band of the window counts.
    /// </summary>
    private void OnWindowPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        var pos = e.GetPosition(this);
        // 32 matches ExtendClientAreaTitleBarHeightHint in the XAML. Presses below the band go to
        // the page.
        if (pos.Y > 32) return;

        if (e.ClickCount == 2)
        {
            // Mirrors the native double-click-titlebar-to-maximize behaviour.
            WindowState = WindowState == WindowState.Maximized
                ? WindowState.Normal
                : WindowState.Maximized;
            e.Handled = true;
            return;
        }

        var point = e.GetCurrentPoint(this);
        if (point.Properties.IsLeftButtonPressed)
        {
            BeginMoveDrag(e);
            e.Handled = true;
        }
    }

    private MainShell BuildShell() => new();

    private PairingPage BuildPairingGate()
    {
        var page = new PairingPage();
        page.ViewModel.PairingCompleted += () =>
        {
            Avalonia.Threading.Dispatcher.UIThread.Post(() =>
            {
                RootHost.Content = BuildShell();
                // Disposed only after the shell has replaced the page, on the UI thread.
                page.ViewModel.Dispose();
            });

            // Runs on whichever thread raised PairingCompleted, not inside the posted UI work.
            App.Services.GetRequiredService<PlayerLifecycleService>().StartAsync();
        };
        return page;
    }
}
