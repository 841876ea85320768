using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Threading;
using FenvaLin.Player.Localization;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Desktop.Layout;

/// <summary>
/// The macOS application menu: About, Hide, Hide Others, Show All and Quit.
///
/// <para>The labels come from the localization resources and are re-applied when the language
/// changes.</para>
/// </summary>
internal sealed class MacAppMenu
{
    private readonly NativeMenuItem _about;
    private readonly NativeMenuItem _hide;
    private readonly NativeMenuItem _hideOthers;
    private readonly NativeMenuItem _showAll;
    private readonly NativeMenuItem _quit;

    public MacAppMenu(Action quit)
    {
        // The app name is fixed and not localized. ApplyLabels uses the same literal, so the two
        // must change together.
        string app       = "FenvaLin Player";

        // These English headers show until Localize runs.
        _about = new NativeMenuItem($"About {app}");
        _about.Click += (_, _) => MacOSNative.ShowStandardAboutPanel();

        // ⌘H / ⌥⌘H / ⌘Q — the system's own gestures stated as item shortcuts.
        _hide = new NativeMenuItem($"Hide {app}") { Gesture = new KeyGesture(Key.H, KeyModifiers.Meta) };
        _hide.Click += (_, _) => MacOSNative.HideApp();

        _hideOthers = new NativeMenuItem("Hide Others")
                      { Gesture = new KeyGesture(Key.H, KeyModifiers.Meta | KeyModifiers.Alt) };
        _hideOthers.Click += (_, _) => MacOSNative.HideOtherApps();

        _showAll = new NativeMenuItem("Show All");
        _showAll.Click += (_, _) => MacOSNative.ShowAllApps();

        _quit = new NativeMenuItem($"Quit {app}") { Gesture = new KeyGesture(Key.Q, KeyModifiers.Meta) };
        _quit.Click += (_, _) => quit();
    }

    /// <summary>
    /// Sets the native menu for the whole application, on <see cref="Application"/> itself.
    /// </summary>
    public void AttachTo(Application application)
    {
        // The menu holds the same item instances that ApplyLabels relabels, so a language switch
        // updates it without rebuilding.
        var menu = new NativeMenu();
        menu.Add(_about);
        menu.Add(new NativeMenuItemSeparator());
        menu.Add(_hide);
        menu.Add(_hideOthers);
        menu.Add(_showAll);
        menu.Add(new NativeMenuItemSeparator());
        menu.Add(_quit);
        NativeMenu.SetMenu(application, menu);
    }

    /// <summary>Localizes now and re-localizes on a language switch.</summary>
    public void Localize(IServiceProvider services)
    {
        var loc = services.GetRequiredService<ILocalizationService>();
        ApplyLabels(loc);
        // The relabel is posted to the UI thread whichever thread raises LanguageChanged. The
        // handler is never removed.
        loc.LanguageChanged += (_, _) => Dispatcher.UIThread.Post(() =>
        {
            try
            {
                // Failures here are logged rather than thrown, so a bad translation does not
                // escape the dispatcher. The first ApplyLabels above is not wrapped.
                ApplyLabels(loc);
            }
            catch (Exception ex)
            {
                services.GetRequiredService<ILoggerFactory>()
                        .CreateLogger("AppMenu")
                        .LogWarning(ex, "macOS app menu relabel failed");
            }
        });
    }

    private void ApplyLabels(ILocalizationService loc)
    {
        string app     = "FenvaLin Player";
        var    titles  = loc.Current.Player.Shell.MenuBar;

        // About, Hide and Quit take the app name as {0}. HideOthers and ShowAll are used as they
        // stand. A malformed format string throws FormatException.
        _about.Header      = string.Format(titles.About, app);
        _hide.Header       = string.Format(titles.Hide, app);
        _hideOthers.Header = titles.HideOthers;
        _showAll.Header    = titles.ShowAll;
        _quit.Header       = string.Format(titles.Quit, app);
    }
}
