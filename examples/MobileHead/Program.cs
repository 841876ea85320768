using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Fluent;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.MobileHead;

/// <summary>
/// Example: the part a mobile head plays, in a desktop window. It builds the services as the
/// desktop does (without its update stack, tray and single-instance guard), hands
/// <see cref="ExampleHead"/> to the UI library's RootView and routes the launch.
/// </summary>
internal static class Program
{
    [STAThread]
    public static int Main(string[] args) =>
        AppBuilder.Configure<ExampleApp>().UsePlatformDetect().LogToTrace().StartWithClassicDesktopLifetime(args);

    /// <summary>The desktop's registrations and start steps; settings from FENVALIN_ variables.</summary>
    internal static IServiceProvider BuildServices()
    {
        BassNativeResolver.Register();
        BassLicense.EnsureRegistered();
        var configuration = new ConfigurationBuilder()
            .AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Player:Download:MaxRetries"] = "6",
                ["Player:Download:MinDiskSpaceBytes"] = "104857600",
                ["Player:Download:MinTracksToPlay"] = "3",
            })
            .AddEnvironmentVariables("FENVALIN_")
            .Build();
        var services = new ServiceCollection();
        services.AddHeadFoundation<ExamplePreferences>(configuration, log => log.AddConsole());
        services.AddHeadPlayback();
        services.AddHeadShell();
        var provider = services.BuildHeadProvider();
        AppHost.InitializeLanguage(provider);
        AvaloniaSchemaBootstrap.Run(provider, null);
        AppHost.StartActivityFeed(provider);
        AppHost.StartHostedServices(provider);
        AppHost.Initialize(provider);
        return provider;
    }
}

/// <summary>The UI library's theme and shared styles, as the desktop's App.axaml loads them.</summary>
internal sealed class ExampleApp : Application
{
    public override void Initialize()
    {
        var baseUri = new Uri("avares://FenvaLin.Player.MobileHead/");
        Name = "FenvaLin Player (mobile head example)";
        Resources.MergedDictionaries.Add(new ResourceInclude(baseUri) { Source = new Uri("avares://FenvaLin.Player.UI.Avalonia/Styles/Theme.axaml") });
        Styles.Add(new FluentTheme());
        Styles.Add(new StyleInclude(baseUri) { Source = new Uri("avares://FenvaLin.Player.UI.Avalonia/Styles/Shared.axaml") });
    }

    public override void OnFrameworkInitializationCompleted()
    {
        var services = Program.BuildServices();
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
            desktop.MainWindow = new ExampleWindow(services);
        base.OnFrameworkInitializationCompleted();
    }
}
