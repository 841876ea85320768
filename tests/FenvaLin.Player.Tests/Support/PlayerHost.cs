using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Update;
using FenvaLin.Player.Desktop.Services;
using FenvaLin.Player.UI.Avalonia;
using FenvaLin.Player.UI.Avalonia.Services;
using FenvaLin.Player.UI.Avalonia.ViewModels;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// The player's provider built with the registrations the desktop's Bootstrap.Build makes (the
/// Linux update stack included), over a data folder of its own, pointed at a backend stand-in.
/// Bootstrap itself reads the process-wide configuration once, so tests that need their own
/// folders build through here; DesktopStartTests go through Bootstrap.Build itself.
/// </summary>
public sealed class PlayerHost : IDisposable, IAsyncDisposable
{
    public IServiceProvider Services { get; }
    public string Folder { get; }

    private PlayerHost(IServiceProvider services, string folder)
    {
        Services = services;
        Folder = folder;
    }

    public T Get<T>() where T : notnull => Services.GetRequiredService<T>();

    /// <summary>
    /// Pairs as the pairing page does: registers, has the operator pair the code, and the status
    /// poll answers paired. Gives the player id.
    /// </summary>
    public async Task<Guid> PairAsync(BackendHost backend)
    {
        using var scope = Services.CreateScope();
        var pairing = scope.ServiceProvider.GetRequiredService<IPairingService>();
        var info = await pairing.RegisterDeviceAsync() ?? throw new InvalidOperationException("no pairing code");
        await backend.PairAsync(info.Code);
        Assert.True((await pairing.CheckPairingStatusAsync())?.IsPaired);
        return info.PlayerId;
    }

    /// <param name="start">Also runs the start steps after the build (schema, activity feed,
    /// hosted services), as Bootstrap.Build does.</param>
    public static PlayerHost Create(BackendHost? backend, bool start = true, IDictionary<string, string?>? settings = null, string? folder = null)
    {
        folder ??= TestEnvironment.NewFolder("player");
        var values = new Dictionary<string, string?>
        {
            ["Player:Download:MaxRetries"] = "6",
            ["Player:Download:MinDiskSpaceBytes"] = "104857600",
            ["Player:Download:MinTracksToPlay"] = "3",
            ["Player:GatewayUrl"] = backend?.Url ?? "http://127.0.0.1:9",
            ["Player:MqttAllowPlaintext"] = "true",
            ["Player:Download:DataDirectory"] = Path.Combine(folder, "data"),
            ["Player:DbPath"] = Path.Combine(folder, "data"),
        };
        foreach (var (key, value) in settings ?? new Dictionary<string, string?>()) values[key] = value;
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(values).Build();

        BassNativeResolver.Register();
        BassLicense.EnsureRegistered();
        var services = new ServiceCollection();
        services.AddHeadFoundation<DesktopPreferences>(configuration, log => log.SetMinimumLevel(LogLevel.Warning));
        services.AddSingleton<IAutostartService, DesktopAutostartService>();
        services.AddSingleton<ReleasesApiUpdateProvider>();
        services.AddSingleton<IUpdateProvider>(sp => sp.GetRequiredService<ReleasesApiUpdateProvider>());
        services.AddSingleton<UpdateStateService>();
        services.AddSingleton<IUpdatePreferenceStore, DesktopUpdatePreferenceStore>();
        services.AddSingleton<UpdateCoordinator>();
        services.AddSingleton<UpdateCheckService>();
        services.AddHostedService(static sp => sp.GetRequiredService<UpdateCheckService>());
        services.AddSingleton<UpdateViewModel>();
        services.AddHeadPlayback();
        services.AddHeadShell();
        var provider = services.BuildHeadProvider();

        if (start)
        {
            AppHost.InitializeLanguage(provider);
            AvaloniaSchemaBootstrap.Run(provider, null);
            AppHost.StartActivityFeed(provider);
            AppHost.StartHostedServices(provider);
        }
        AppHost.Initialize(provider);
        return new PlayerHost(provider, folder);
    }

    /// <summary>Waits until the condition holds, or fails the test after the timeout.</summary>
    public static async Task WaitUntil(Func<bool> condition, TimeSpan? timeout = null, string? what = null)
    {
        var until = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
        while (!condition())
        {
            if (DateTime.UtcNow > until) Assert.Fail("Timed out waiting for " + (what ?? "the condition"));
            await Task.Delay(100);
        }
    }

    public static async Task WaitUntil(Func<Task<bool>> condition, TimeSpan? timeout = null, string? what = null)
    {
        var until = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
        while (!await condition())
        {
            if (DateTime.UtcNow > until) Assert.Fail("Timed out waiting for " + (what ?? "the condition"));
            await Task.Delay(200);
        }
    }

    /// <summary>
    /// The schedule engine disposes only asynchronously, so the provider must too. It runs off the
    /// calling thread; a headless UI test awaits <see cref="DisposeAsync"/> instead, since parts
    /// still resuming on its UI thread would hang while that thread blocks here.
    /// </summary>
    public void Dispose() => Task.Run(async () => await DisposeAsync()).GetAwaiter().GetResult();

    public async ValueTask DisposeAsync()
    {
        if (Services is IAsyncDisposable services) await services.DisposeAsync();
    }
}
