/*
 * Registers the player's core services on a dependency-injection container, driven by the "Player"
 * configuration section. The section is bound twice: once as options for consumers, and once
 * eagerly into a local PlayerConfig. The eager copy lets the gateway seed be checked and the data,
 * database and download directories be created before anything is resolved. The SQLite database
 * and the JSON files behind many singleton state holders all live in the database directory. Most
 * state holders are singletons built by factories that pass TimeProvider.System and a file path;
 * services that work per operation with PlayerDbContext are scoped, and singletons that need the
 * database open their own scope.
 */
using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Configuration;
using FenvaLin.Player.Core.Control;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Core.Delivery;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Services;

public static class CoreServiceRegistration
{
    public static IServiceCollection AddPlayerCore(this IServiceCollection services, IConfiguration config)
    {
        services.Configure<PlayerConfig>(config.GetSection("Player"));

        // Point download.DataDirectory at the effective download directory. Every
        // consumer reads IOptions<DownloadConfig>.Value, so this is the one place it
        // lands.
        services.PostConfigure<PlayerConfig>(c => c.Download.DataDirectory = c.GetDownloadDirectory());
        // DownloadConfig is served as the Download child of the post-configured PlayerConfig
        // options value, so consumers see the DataDirectory set just above; the factory runs once,
        // on first resolution.
        services.AddSingleton<IOptions<DownloadConfig>>(sp =>
            Microsoft.Extensions.Options.Options.Create(
                sp.GetRequiredService<IOptions<PlayerConfig>>().Value.Download));

        // The options pipeline only runs when IOptions<PlayerConfig> is first resolved, so paths
        // and the gateway seed are read from this separate bind at registration time. This copy
        // skips the post-configure step, which is fine because only its getters are used here.
        var playerConfig = new PlayerConfig();
        config.GetSection("Player").Bind(playerConfig);

        // Runs while services are being registered, before the container is built, so the gateway
        // seed is checked even if no service ever resolves it.
        GatewaySeedValidation.EnsureValid(playerConfig.GatewayUrl);
        var dataDir = playerConfig.GetDataPath();
        var dbDir = playerConfig.GetDbPath();
        // CreateDirectory does nothing for a folder that already exists, so repeated starts are
        // harmless; the database and the JSON state files below can then assume their folders
        // exist.
        Directory.CreateDirectory(dataDir);
        Directory.CreateDirectory(dbDir);
        Directory.CreateDirectory(playerConfig.GetDownloadDirectory());
        var dbPath = Path.Combine(dbDir, "fenvalin-player.db");

        // Both the context and its options are scoped; singletons reach the database only through
        // a fresh scope, as in the paired check below, or through IServiceScopeFactory.
        services.AddDbContext<PlayerDbContext>(opts => opts.UseSqlite($"Data Source={dbPath}"),
            ServiceLifetime.Scoped, ServiceLifetime.Scoped);

        // TryAdd keeps any registration made before this call, so a host can supply its own
        // anchor, host name or fingerprint source; these are only the defaults.
        services.TryAddSingleton<IDeviceIdAnchor, NullDeviceIdAnchor>();
        services.TryAddSingleton<IHostDeviceName, MachineHostDeviceName>();
        services.AddScoped<IDeviceIdentity, DeviceIdentityService>();
        services.TryAddSingleton<IDeviceFingerprintSource, HostFingerprintSource>();
        services.AddSingleton<DeviceFingerprint>();
        services.AddScoped<IPairingService, PairingService>();
        services.AddScoped<IDeviceCheckinService, DeviceCheckinService>();
        services.AddSingleton(_ => new PairingLossTracker(TimeProvider.System));
        services.AddSingleton<CheckinReconciliation>();
        services.AddSingleton<SubscriptionStateService>();
        services.AddSingleton<LocationQuotaStateService>();
        services.AddSingleton<PlaybackBlockState>();
        services.AddSingleton(sp => new UnplayablePlaylistState(
            Path.Combine(dbDir, "unplayable-playlists.json"),
            sp.GetRequiredService<ILogger<UnplayablePlaylistState>>()));
        services.AddSingleton(sp => new LocationClock(
            TimeProvider.System,
            Path.Combine(dbDir, "location-time-zone.json"),
            sp.GetRequiredService<ILogger<LocationClock>>()));

        services.AddSingleton(sp => new LastSyncState(TimeProvider.System, Path.Combine(dbDir, "last-sync.json"),
            sp.GetRequiredService<ILogger<LastSyncState>>()));
        services.AddSingleton(sp => new DeviceNames(Path.Combine(dbDir, "device-names.json"),
            sp.GetRequiredService<ILogger<DeviceNames>>(), sp.GetRequiredService<IHostDeviceName>()));
        services.AddSingleton(sp => new DeviceEventLog(TimeProvider.System, Path.Combine(dbDir, "device-events.json"),
            sp.GetRequiredService<ILogger<DeviceEventLog>>()));
        services.AddSingleton(sp => new ZoneFirstSeen(Path.Combine(dbDir, "zone-first-seen.json"),
            sp.GetRequiredService<ILogger<ZoneFirstSeen>>()));
        services.AddSingleton<AnnouncementMissLog>();
        services.AddSingleton(sp => new ConnectionWatch(sp.GetRequiredService<IMqttService>(), TimeProvider.System));
        services.AddSingleton(sp => new DeviceSignalSources(sp.GetRequiredService<ConnectionWatch>(),
            sp.GetRequiredService<IAudioEngine>(), sp.GetRequiredService<ISoundDeviceService>(),
            sp.GetRequiredService<ISyncService>(), sp.GetRequiredService<PlaybackBlockState>(),
            TimeProvider.System, sp.GetRequiredService<LocationClock>()));
        // The recorder gets delegates rather than the services. The failure count sums music and
        // announcement failures, e.g. 2 + 1 = 3. The paired check opens a scope on each call
        // because PlayerDbContext is scoped while the recorder is a singleton; a missing config
        // row counts as not paired.
        services.AddSingleton(sp => new DeviceEventRecorder(
            sp.GetRequiredService<DeviceEventLog>(), sp.GetRequiredService<DeviceSignalSources>(),
            sp.GetRequiredService<ZoneStateStore>(), async ct =>
            {
                var d = await sp.GetRequiredService<DownloadStatusReader>().ReadAsync(ct);
                return d.Music.Failed + d.Announcements.Failed;
            },
            async ct =>
            {
                using var scope = sp.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<PlayerDbContext>();
                var deviceConfig = await db.GetConfigAsync(ct);
                return deviceConfig is { IsPaired: true };
            },
            sp.GetRequiredService<ILogger<DeviceEventRecorder>>(),
            sp.GetRequiredService<ZoneFirstSeen>()));
        // Health splits downloads into failed and pending, where pending is downloading plus
        // waiting for both kinds, e.g. music 1 + 4 and announcements 0 + 2 give 7. GetService
        // leaves the zone status source null when none is registered.
        services.AddSingleton(sp => new DeviceHealthReader(
            sp.GetRequiredService<DeviceSignalSources>(), sp.GetRequiredService<LastSyncState>(),
            async ct =>
            {
                var d = await sp.GetRequiredService<DownloadStatusReader>().ReadAsync(ct);
                return new DownloadHealth(d.Music.Failed + d.Announcements.Failed,
                    d.Music.Downloading + d.Music.Waiting + d.Announcements.Downloading + d.Announcements.Waiting);
            },
            sp.GetRequiredService<ILogger<DeviceHealthReader>>(),
            sp.GetService<IZoneStatusSource>(),
            sp.GetRequiredService<ZoneStateStore>()));
        services.AddSingleton(sp => new TodayBroadcastReader(
            sp.GetRequiredService<IServiceScopeFactory>(), sp.GetRequiredService<ISyncService>(),
            sp.GetRequiredService<LocationClock>(), sp.GetRequiredService<ZoneFirstSeen>()));
        services.AddSingleton<RecentPlayReader>();
        services.AddSingleton<LocalStatusReader>();
        services.AddSingleton<ScheduleProgramReader>();
        // The interface forwards to the same ScheduleProgramReader singleton, so both
        // registrations resolve to one object and share its state.
        services.AddSingleton<IPlaylistSwitchNotes>(sp => sp.GetRequiredService<ScheduleProgramReader>());

        services.AddSingleton(sp => new ControlPolicyState(
            Path.Combine(dbDir, "control-policy.json"),
            sp.GetRequiredService<ILogger<ControlPolicyState>>()));
        services.AddSingleton(sp => new ZoneStateStore(TimeProvider.System,
            Path.Combine(dbDir, "zone-states.json"), sp.GetRequiredService<ILogger<ZoneStateStore>>()));
        // Process-wide lockout, persisted: closing the app mid-lockout must not reset the throttle.
        services.AddSingleton(sp => new PinLockout(TimeProvider.System,
            Path.Combine(dbDir, "pin-lockout.json"), sp.GetRequiredService<ILogger<PinLockout>>()));
        services.AddSingleton(sp => new TrackChangeQueue(TimeProvider.System,
            Path.Combine(dbDir, "track-changes.json"), sp.GetRequiredService<ILogger<TrackChangeQueue>>()));
        // Shares the singleton TrackChangeQueue with every other consumer, so switches recorded
        // here land in the same persisted queue.
        services.AddSingleton(sp => new PlaylistSwitchBook(TimeProvider.System,
            sp.GetRequiredService<TrackChangeQueue>()));
        services.AddSingleton<DeviceControlApi>();
        services.AddSingleton<ControlSyncService>();
        services.AddSingleton<TrackEndIntents>();
        services.AddSingleton<LocalControlService>();

        services.AddSingleton<IMqttCredentialSource, PlayerAuthCredentialSource>();
        services.AddSingleton<IMqttService, MqttService>();
        services.AddSingleton<MqttCommandHandler>();
        services.AddScoped<PlayerAuthService>();

        services.AddDeliveryTracking();

        services.AddScoped<ISyncService, SyncService>();
        services.AddScoped<LocationZoneReconciler>();

        services.AddSingleton<IGatewayAddressResolver, GatewayAddressResolver>();
        // The shipped URL is read directly from IConfiguration during registration, not through
        // the options pipeline.
        services.AddSingleton(sp => new GatewayMarker(
            sp.GetRequiredService<IGatewayAddressResolver>(),
            GatewayMarker.ReadShippedUrl(config)));

        // HTTP client for the player API: resolves the gateway when a client is created,
        // and a handler stamps the device fingerprint onto every outgoing request.
        services.AddHttpClient("PlayerApi", (sp, client) =>
        {
            // The gateway is resolved each time the factory creates a client, so a newly resolved
            // address applies to clients created afterwards, not to ones already in use.
            client.BaseAddress = sp.GetRequiredService<IGatewayAddressResolver>().Resolve().Address;
            client.Timeout = TimeSpan.FromSeconds(10);
        }).AddHttpMessageHandler(sp =>
            new DeviceFingerprintHandler(sp.GetRequiredService<DeviceFingerprint>()));

        // Returns the same collection so registration calls can be chained.
        return services;
    }
}
