using FenvaLin.Player.Core.Activity;
using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Download;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.PlayHistory;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Host.DeviceHealth;
using FenvaLin.Player.Host.Schedule;
using FenvaLin.Player.Host.Shell;
using FenvaLin.Player.Host.Sync;
using FenvaLin.Player.Tests.Support;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Tests;

public class HostLifecycleTests
{
    [Fact]
    public async Task Unpaired_device_starts_without_going_online_and_shuts_down()
    {
        var dir = Path.Combine(Path.GetTempPath(), "fenvalin-host-" + Guid.NewGuid().ToString("N"));
        try
        {
            var config = TestEnvironment.CoreSettings(dir);

            var services = new ServiceCollection();
            services.AddLogging();
            services.AddPlayerCore(config);
            // What the host part needs beside the core: audio, downloads, the bus, the
            // schedule engine, the play log, the check-in loop, the lifecycle and the activity feed.
            services.AddSingleton<IAudioEngine, LoggingAudioEngine>();
            services.AddSingleton<ISoundDeviceService, BassSoundDeviceService>();
            services.AddSingleton<IDownloader, HttpDownloader>();
            services.AddSingleton<DownloadProgressBridge>();
            services.AddSingleton<IDownloadProgressSink>(sp => sp.GetRequiredService<DownloadProgressBridge>());
            services.AddSingleton<MusicDownloadManager>();
            services.AddSingleton<AnnouncementDownloadManager>();
            services.AddSingleton<PlayerEventBus>();
            services.AddSingleton<IScheduleEngine>(ReconcilingScheduleEngine.Create);
            services.AddPlayHistory();
            services.AddShellCheckinLoop();
            services.AddSingleton<PlayerLifecycleService>();
            services.AddSingleton<ActivityFeedStore>();

            await using var provider = services.BuildServiceProvider();
            await HeadlessSchemaBootstrap.RunAsync(provider);

            Assert.IsType<ReconcilingScheduleEngine>(provider.GetRequiredService<IScheduleEngine>());
            var feed = provider.GetRequiredService<ActivityFeedStore>();
            feed.Start();
            var lifecycle = provider.GetRequiredService<PlayerLifecycleService>();
            var unpairRaised = false;
            lifecycle.UnpairRequested += () => unpairRaised = true;

            // Not paired: the start skips authentication and the broker and reports no online start.
            Assert.False(await lifecycle.StartAsync());
            Assert.False(provider.GetRequiredService<IMqttService>().IsConnected);
            Assert.False(unpairRaised);

            // Shutdown stops the (never started) check-in loop and checks out without a player id.
            await lifecycle.ShutdownAsync().WaitAsync(TimeSpan.FromSeconds(10));
            // The feed holds only the start the device event recorder logged: nothing played.
            Assert.Equal(ActivityEventType.AppStarted, Assert.Single(feed.Snapshot()).Type);
        }
        finally
        {
            try { Directory.Delete(dir, recursive: true); } catch (IOException) { }
        }
    }
}
