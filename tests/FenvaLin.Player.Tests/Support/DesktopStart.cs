using Avalonia;
using Avalonia.Headless;
using FenvaLin.Player.Desktop;

[assembly: AvaloniaTestApplication(typeof(FenvaLin.Player.Tests.Support.DesktopStart))]

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// The desktop App itself is the headless test application: it loads App.axaml (the theme and the
/// UI library's resources) and runs its own start, Bootstrap.Build included, so App.Services is
/// the real provider. Bootstrap reads the FENVALIN_ variables once per process, so they are set
/// here, before the first use, to a data folder of the test run and a closed loopback gateway.
/// </summary>
public static class DesktopStart
{
    public static string Folder { get; } = Path.Combine(TestEnvironment.Root, "desktop");

    /// <summary>Nothing listens there: the start never reaches a backend.</summary>
    public const string GatewayUrl = "http://127.0.0.1:9";

    /// <summary>Overrides the in-memory default of 6, for the configuration-order test.</summary>
    public const string MaxRetries = "4";

    public static void Configure()
    {
        Environment.SetEnvironmentVariable("FENVALIN_Player__GatewayUrl", GatewayUrl);
        Environment.SetEnvironmentVariable("FENVALIN_Player__Download__MaxRetries", MaxRetries);
        Environment.SetEnvironmentVariable("FENVALIN_Player__Download__DataDirectory", Path.Combine(Folder, "data"));
        Environment.SetEnvironmentVariable("FENVALIN_Player__DbPath", Path.Combine(Folder, "db"));
    }

    public static AppBuilder BuildAvaloniaApp()
    {
        Configure();
        return AppBuilder.Configure<App>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = true });
    }
}
