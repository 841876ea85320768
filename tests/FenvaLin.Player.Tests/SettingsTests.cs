/*
 * Drives the System tab's language, theme and autostart controls in a headless window and checks
 * both the immediate effect and what a fresh PlayerHost reads back from the saved per-user
 * preferences. Each test changes shared process state (the AppHost provider, the UI culture, XDG_
 * variables, the application theme) and restores it in finally blocks. UI changes are made by
 * setting control properties or raising Click, then Dispatcher.UIThread.RunJobs runs the queued
 * handlers before the asserts.
 */
using System.Globalization;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;
using FenvaLin.Player.Desktop;
using FenvaLin.Player.Desktop.Layout;
using FenvaLin.Player.Localization;
using FenvaLin.Player.Tests.Support;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Controls;
using FenvaLin.Player.UI.Avalonia.Pages;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Tests;

/// <summary>
/// The language, theme and start-with-the-computer settings on the System tab, through
/// the desktop's own provider (App.Services) and its per-user preferences.
/// </summary>
public class SettingsTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so AppHost is pointed at the desktop provider
    /// before every test method runs.
    /// </summary>
    public SettingsTests() => AppHost.Initialize(App.Services);

    /// <summary>
    /// Returns the first visual descendant of type T that passes match, or the first of type T when
    /// match is null; First throws when nothing matches, which fails the test.
    /// </summary>
    private static T Find<T>(Control root, Func<T, bool>? match = null) where T : Control =>
        root.GetVisualDescendants().OfType<T>().First(c => match?.Invoke(c) ?? true);

    [AvaloniaFact]
    public void Language_picker_relabels_the_shell_and_page_and_the_next_start_keeps_it()
    {
        var loc = App.Services.GetRequiredService<ILocalizationService>();
        var english = loc.Current.Player.Shell.Tabs.NowPlaying;
        using var shown = new ShownPage(() => new MainShell());
        var shell = (MainShell)shown.Page;
        shell.FindControl<Button>("TabSystem")!.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        shown.Texts();
        var host = shell.FindControl<ContentControl>("PageHost")!;
        // Kept so NotSame can show that the language change rebuilds the page rather than
        // relabelling it in place.
        var before = host.Content;
        try
        {
            var picker = Find<ComboBox>(shell, c => c.Name == "LanguageBox");
            // Items are matched by their ToString against the Turkish native name from .NET's
            // culture data; Single throws when none or more than one match.
            picker.SelectedItem = picker.Items.Cast<object>().Single(i => i!.ToString() == CultureInfo.GetCultureInfo("tr").NativeName);
            // Drains the UI queue so the selection handler, the relabelling and the page rebuild
            // have all run before the asserts.
            Dispatcher.UIThread.RunJobs();

            Assert.Equal("tr", loc.CurrentLanguage);
            var turkish = loc.Current.Player.Shell.Tabs.NowPlaying;
            Assert.NotEqual(english, turkish);
            Assert.Equal(turkish, shell.FindControl<TextBlock>("TabNowPlayingText")!.Text);
            // The page is rebuilt in the new language, on the same tab.
            Assert.NotSame(before, host.Content);
            Assert.IsType<SystemPage>(host.Content);
            Assert.True(shown.Shows(loc.Current.Player.Language.Settings.Language));
            Assert.Equal("tr", App.Services.GetRequiredService<IUiPreferences>().Get(AppHost.LanguagePreferenceKey));

            // The next start reads the saved choice over the OS language.
            var culture = CultureInfo.CurrentUICulture;
            // With Greek as the OS language, a "tr" result can only come from the saved choice.
            CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("el-GR");
            try
            {
                using var next = PlayerHost.Create(null, start: false);
                AppHost.InitializeLanguage(next.Services);
                Assert.Equal("tr", next.Get<ILocalizationService>().CurrentLanguage);

                // A first start without a saved choice takes the OS language, when the player has it.
                var home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                // A new empty data folder hides the saved preference, so the culture alone
                // decides.
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", TestEnvironment.NewFolder("fresh-home"));
                try
                {
                    using var fresh = PlayerHost.Create(null, start: false);
                    AppHost.InitializeLanguage(fresh.Services);
                    Assert.Equal("el", fresh.Get<ILocalizationService>().CurrentLanguage);
                    // German is expected to give English, the fallback when the OS language has no
                    // translation.
                    CultureInfo.CurrentUICulture = CultureInfo.GetCultureInfo("de-DE");
                    using var other = PlayerHost.Create(null, start: false);
                    AppHost.InitializeLanguage(other.Services);
                    Assert.Equal("en", other.Get<ILocalizationService>().CurrentLanguage);
                }
                finally { Environment.SetEnvironmentVariable("XDG_DATA_HOME", home); }
            }
            finally { CultureInfo.CurrentUICulture = culture; }
        }
        finally
        {
            // InitializeLanguage was called with other providers above, so AppHost is
            // re-initialized with App.Services before English is restored in both the service and
            // the stored preference; leaving "tr" saved would start later tests in Turkish.
            AppHost.Initialize(App.Services);
            loc.SetLanguage("en");
            App.Services.GetRequiredService<IUiPreferences>().Set(AppHost.LanguagePreferenceKey, "en");
        }
    }

    [AvaloniaFact]
    public void Theme_choice_is_applied_at_once_and_again_at_the_next_start()
    {
        var app = Avalonia.Application.Current!;
        using var shown = new ShownPage(() => new SystemPage());
        try
        {
            Find<RadioButton>(shown.Page, r => r.Name == "ThemeDark").IsChecked = true;
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(ThemeVariant.Dark, app.RequestedThemeVariant);
            Assert.Equal("dark", App.Services.GetRequiredService<IThemeService>().Current);

            // A restart: a new provider over the same per-user preferences applies it again.
            app.RequestedThemeVariant = ThemeVariant.Default;
            using (var next = PlayerHost.Create(null, start: false))
            {
                // The variant was reset to Default just before, so only this Initialize, reading
                // the stored "dark", can bring Dark back.
                next.Get<IThemeService>().Initialize();
                Assert.Equal(ThemeVariant.Dark, app.RequestedThemeVariant);
            }

            Find<RadioButton>(shown.Page, r => r.Name == "ThemeLight").IsChecked = true;
            Dispatcher.UIThread.RunJobs();
            Assert.Equal(ThemeVariant.Light, app.RequestedThemeVariant);
        }
        finally
        {
            AppHost.Initialize(App.Services);
            App.Services.GetRequiredService<IThemeService>().Set("system");
        }
        // "system" is expected to clear the requested variant back to ThemeVariant.Default.
        Assert.Equal(ThemeVariant.Default, app.RequestedThemeVariant);
    }

    [AvaloniaFact]
    public void Autostart_toggle_writes_and_removes_the_entry_and_rolls_back_when_refused()
    {
        var config = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
        var folder = TestEnvironment.NewFolder("autostart");
        // The entry is expected at autostart/fenvalin-player.desktop under XDG_CONFIG_HOME, which
        // is redirected to a new folder so the user's real autostart folder is untouched.
        var entry = Path.Combine(folder, "autostart", "fenvalin-player.desktop");
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
        try
        {
            using var shown = new ShownPage(() => new SystemPage());
            var vm = (SystemViewModel)shown.Page.DataContext!;
            // No match is given, so this takes the page's first ToggleSwitch.
            var toggle = Find<ToggleSwitch>(shown.Page);
            Assert.True(vm.AutostartSupported);
            Assert.False(toggle.IsChecked);

            toggle.IsChecked = true;
            Dispatcher.UIThread.RunJobs();
            Assert.True(vm.AutostartEnabled);
            var text = File.ReadAllText(entry);
            Assert.Contains("[Desktop Entry]", text);
            Assert.Contains("--background", text);

            toggle.IsChecked = false;
            Dispatcher.UIThread.RunJobs();
            Assert.False(File.Exists(entry));

            // The OS refuses: a file stands where the autostart folder belongs. The toggle goes back.
            var refusing = TestEnvironment.NewFolder("autostart-refused");
            // An empty file named autostart blocks creating the folder of that name, so writing
            // the entry fails.
            File.WriteAllText(Path.Combine(refusing, "autostart"), "");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", refusing);
            toggle.IsChecked = true;
            Dispatcher.UIThread.RunJobs();
            Assert.False(vm.AutostartEnabled);
            // The failure must roll back both the view model and the visible switch.
            Assert.False(toggle.IsChecked);
        }
        finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config); }
    }
}
