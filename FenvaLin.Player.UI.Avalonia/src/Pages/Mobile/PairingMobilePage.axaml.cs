/*
 * Drives the mobile pairing screen: it builds a pairing view-model from the app's services, pads
 * content for the device safe area and, after pairing succeeds, waits for proof that the server
 * works before raising SetupCompleted. Once paired, it starts the lifecycle service and then
 * settles right away if zones are already cached. Otherwise it subscribes to sync changes and
 * starts a timer, and whichever fires first settles. A settled flag lets completion fire at most
 * once, and leaving the visual tree unhooks the handler and the timer.
 */
using System;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Threading;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.UI.Avalonia.Pages.Mobile;

/// <summary>
/// Mobile pairing screen. Owns the pairing view-model lifecycle and signals
/// completion via SetupCompleted once the server has been verified by syncing
/// zone data, or once verification times out.
/// </summary>
public partial class PairingMobilePage : UserControl
{
    private readonly ISyncService _sync;
    private readonly ILogger<PairingMobilePage> _logger;
    private readonly SafeAreaWatcher _safeArea;
    private DispatcherTimer? _verificationTimeout;
    /// <summary>
    /// Set by the first Settle call, so later sync events or timer ticks return early and
    /// SetupCompleted is not raised twice.
    /// </summary>
    private bool _settled;
    private static readonly TimeSpan VerificationTimeout = TimeSpan.FromSeconds(12);

    public event Action? SetupCompleted;

    public PairingViewModel ViewModel { get; }

    public PairingMobilePage()
    {
        InitializeComponent();
        var sp = AppHost.Services;
        _sync = sp.GetRequiredService<ISyncService>();
        _logger = sp.GetRequiredService<ILoggerFactory>().CreateLogger<PairingMobilePage>();
        ViewModel = ActivatorUtilities.CreateInstance<PairingViewModel>(sp);
        ViewModel.ManualRenewOnExpiry = true;
        ViewModel.WakeRetryOnNetworkChange = true;
        ViewModel.PairingCompleted += OnPairingCompleted;
        DataContext = ViewModel;
        _safeArea = new SafeAreaWatcher(this, ApplySafeArea);
        DetachedFromVisualTree += (_, _) => Cleanup();
    }

    /// <summary>
    /// Adds fixed padding of 22/10/22/26 to each inset; for example, a top inset of 44 gives a top
    /// margin of 54.
    /// </summary>
    private void ApplySafeArea(Thickness safe) =>
        ContentRoot.Margin = new Thickness(22 + safe.Left, 10 + safe.Top, 22 + safe.Right, 26 + safe.Bottom);

    private void OnRequestNewCode(object sender, RoutedEventArgs e) =>
        ViewModel.RequestNewCodeAsync();

    private void OnPairingCompleted()
    {
        // Posted to the UI thread so the subscription, timer and settled flag are handled on the
        // same thread as the posted sync callback and the dispatcher timer.
        Dispatcher.UIThread.Post(() =>
        {
            // Start the lifecycle service before settling, so the sync pull is
            // already underway when SetupCompleted closes the pairing screen.
            try
            {
                AppHost.Services.GetRequiredService<PlayerLifecycleService>().StartAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Post-pair PlayerLifecycleService.StartAsync failed");
            }

            if (_sync.State.Zones.Count > 0)
            {
                Settle("zones already cached");
                return;
            }

            // If no zones arrive, the timer's tick settles with reason "timeout" after 12 seconds.
            _sync.OnSyncDataChanged += OnSyncDataChanged;
            _verificationTimeout = new DispatcherTimer { Interval = VerificationTimeout };
            _verificationTimeout.Tick += (_, _) => Settle("timeout");
            _verificationTimeout.Start();
        });
    }

    private void OnSyncDataChanged(string kind)
    {
        Dispatcher.UIThread.Post(() =>
        {
            // A change that leaves the zone list empty keeps the page waiting, so only data with
            // at least one zone counts as verification.
            if (_sync.State.Zones.Count == 0) return;
            Settle($"sync:{kind}");
        });
    }

    private void Settle(string reason)
    {
        if (_settled) return;
        _settled = true;
        _logger.LogInformation("Pair verification settled via {Reason}", reason);
        // Unhooks the sync handler and stops the timer before raising the event, so neither can
        // start another settle attempt.
        StopVerificationWatch();
        SetupCompleted?.Invoke();
    }

    private void StopVerificationWatch()
    {
        // Removing a handler that was never added has no effect, so this also runs safely on
        // detach when verification never began.
        _sync.OnSyncDataChanged -= OnSyncDataChanged;
        _verificationTimeout?.Stop();
        _verificationTimeout = null;
    }

    private void Cleanup()
    {
        StopVerificationWatch();
        _safeArea.Dispose();
    }
}
