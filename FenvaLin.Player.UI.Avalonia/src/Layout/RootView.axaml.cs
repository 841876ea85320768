using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Layout;
using FenvaLin.Player.UI.Avalonia.Pages.Mobile;
using FenvaLin.Player.UI.Avalonia.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using Avalonia.Threading;

namespace FenvaLin.Player.UI.Avalonia.Layout
{
    /// <summary>
    /// Mobile root view — hosts the launch splash over a slim <see cref="ContentControl"/>
    /// and switches it between the intro, the pairing flow, the paired notice and the tab shell
    /// (<see cref="ShowShell"/>).
    /// </summary>
    public partial class RootView : UserControl
    {
        // Preference key for the first-run intro flag.
        public const string IntroSeenPreferenceKey = "intro_seen";

        private readonly IMobileHead _head;
        private IntroMobilePage? _introPage;
        private PairingMobilePage? _pairingPage;
        private PairedMobilePage? _pairedPage;
        private MobileShell? _shell;
        /// <summary>
        /// This holds only the most recent request, so each SetContent before the splash finishes
        /// replaces the previous one.
        /// </summary>
        private object? _pendingContent;
        private bool _splashDone;

        public RootView(IMobileHead head)
        {
            InitializeComponent();
            _head = head;

            var splash = head.CreateLaunchView();
            // A splash without a completion event counts as finished at once, so the first
            // SetContent replaces it immediately.
            if (splash is ILaunchSplash animated)
                animated.Completed += OnSplashCompleted;
            else
                _splashDone = true;

            Host.Content = splash;
            // The shell manages safe-area insets itself, so automatic safe-area padding is
            // turned off to avoid padding every mobile page twice.
            TopLevel.SetAutoSafeAreaPadding(this, false);
        }

        /// <summary>Swaps the host content to the first-run welcome flow — replaces the splash.</summary>
        public void ShowIntro()
        {
            Dispatcher.UIThread.VerifyAccess();

            // The page is reused across repeated calls until its completion clears it.
            if (_introPage is null)
            {
                _introPage = new IntroMobilePage(ReduceMotionRequested(_head));
                _introPage.Completed += OnIntroCompleted;
            }

            SetContent(_introPage);
        }

        /// <summary>
        /// Shows the content right away once the splash is done; otherwise holds it until the
        /// splash completes.
        /// </summary>
        private void SetContent(object content)
        {
            if (_splashDone)
                Host.Content = content;
            else
                _pendingContent = content;
        }

        private void OnSplashCompleted()
        {
            Dispatcher.UIThread.Post(
                () =>
                {
                    // The flag and the handoff run in one UI-thread step, and SetContent also runs
                    // on the UI thread, so no request can land between them and be lost.
                    _splashDone = true;
                    if (_pendingContent is not null)
                    {
                        Host.Content = _pendingContent;
                        _pendingContent = null;
                    }
                });
        }

        /// <summary>
        /// Swaps the host content to the LAN pairing flow.
        /// </summary>
        public void ShowPairing()
        {
            Dispatcher.UIThread.VerifyAccess();

            // Keep the pairing page if it is already showing (or pending).
            bool alreadyShowing = (Host.Content is PairingMobilePage || _pendingContent is PairingMobilePage) && _pairingPage is not null;
            if (alreadyShowing)
                return;

            _pairingPage = new PairingMobilePage();
            _pairingPage.SetupCompleted += OnPairingSettled;
            SetContent(_pairingPage);
        }

        /// <summary>
        /// Swaps the host content to the "pairing settled" notice — distinct from
        /// <see cref="ShowPairing"/> (the connect card) and <see cref="ShowShell"/> (the tab shell).
        /// </summary>
        public void ShowPaired()
        {
            Dispatcher.UIThread.VerifyAccess();
            // This always builds a new page, unlike the shell, which is built once and reused.
            _pairedPage = new PairedMobilePage();
            _pairedPage.StartRequested += OnStartRequested;
            SetContent(_pairedPage);
        }

        public void ShowShell()
        {
            Dispatcher.UIThread.VerifyAccess();
            if (_shell is null)
            {
                // The head supplies the tab-bar chrome, which is read only when the shell is first
                // built.
                _shell = new MobileShell(_head.Chrome);
            }
            SetContent(_shell);
        }

        private void OnIntroCompleted()
        {
            // Post so the intro page finishes its own completion handling before the flow moves on.
            Dispatcher.UIThread.Post(
                () =>
                {
                    // A failed write is only logged, so the flow still moves on to pairing.
                    try { AppHost.Services.GetRequiredService<IUiPreferences>().Set(IntroSeenPreferenceKey, "true"); }
                    catch (Exception ex) { Logger()?.LogWarning(ex, "Persisting the intro-seen flag failed"); }
                    _introPage = null; // Release the intro page.
                    ShowPairing();
                });
        }

        private void OnPairingSettled()
        {
            // Post onto the UI thread since SetupCompleted can fire from a non-UI context, then
            // settle on the "pairing settled" notice instead of going straight to the shell.
            Dispatcher.UIThread.Post(
                () =>
                {
                    _head.OnPaired();
                    ShowPaired();
                });
        }

        private void OnStartRequested()
        {
            // "Start" on the settled notice — the tab shell now appears and the pairing page's
            // view model is disposed, as its card is no longer needed.
            Dispatcher.UIThread.Post(
                () =>
                {
                    // The shell is shown before the old pairing view model is disposed, and a
                    // throwing Dispose still lets both page references be cleared.
                    ShowShell();
                    try { _pairingPage?.ViewModel.Dispose(); } catch { /* best-effort */ }
                    _pairingPage = null;
                    _pairedPage = null;
                });
        }

        // Best-effort OS animation step-down: a throwing platform query means no preference
        // signal, so motion stays on.
        private static bool ReduceMotionRequested(IMobileHead head)
        {
            try
            {
                return head.ReduceMotionRequested();
            }
            catch (Exception ex)
            {
                Logger()?.LogDebug(ex, "Reduce-motion query failed; assuming motion is allowed");
                return false;
            }
        }

        private static ILogger<RootView>? Logger()
        {
            try
            {
                // This returns null when AppHost.Services throws InvalidOperationException;
                // callers use ?. so a missing logger only skips the log entry.
                var loggerFactory = AppHost.Services.GetService<ILoggerFactory>();
                return loggerFactory?.CreateLogger<RootView>();
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }
    }
}
