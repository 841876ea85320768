using System.Collections.Concurrent;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using FenvaLin.Player.Core.Pairing;
using FenvaLin.Player.Host.Shell;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Un4seen.Bass;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// For the announcement and prayer-ducking tests: brings a player online against a paid stand-in
/// the way the desktop does (pairing code flow, then the lifecycle start), and watches the
/// audio stand-in's channels while a test runs.
/// </summary>
internal static class AnnouncementRun
{
    public static readonly TimeZoneInfo Athens = TimeZoneInfo.FindSystemTimeZoneById("Europe/Athens");

    public static DateTime LocalNow => TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, Athens).DateTime;

    /// <summary>Pairs through the code flow, starts the lifecycle and waits for music on every zone.</summary>
    public static async Task OnlineWithMusicAsync(BackendHost backend, PlayerHost player, int zones)
    {
        await PairThroughCodeFlowAndStartAsync(backend, player);
        await PlayerHost.WaitUntil(() => Music(player).Select(c => c.Mixer).Distinct().Count() >= zones
            && Music(player).All(c => c.HeardVolume > 0.5f), TimeSpan.FromSeconds(25), "music on every zone");
    }

    /// <summary>Pairs through the code flow the pairing page runs, and starts the lifecycle.</summary>
    public static async Task PairThroughCodeFlowAndStartAsync(BackendHost backend, PlayerHost player)
    {
        using var flow = new PairingCodeFlow(player.Get<IServiceScopeFactory>(), NullLogger.Instance,
            pollInterval: TimeSpan.FromMilliseconds(250));
        flow.Start();
        await PlayerHost.WaitUntil(() => flow.Code is not null, what: "a pairing code");
        await backend.PairAsync(flow.Code!.Code);
        await flow.Paired.WaitAsync(TimeSpan.FromSeconds(20));
        Assert.True(await player.Get<PlayerLifecycleService>().StartAsync());
    }

    /// <summary>
    /// A paid stand-in and a player brought online with music on both zones, for the body. The
    /// provider is disposed asynchronously, since the schedule engine only disposes that way.
    /// </summary>
    public static async Task OnlineAsync(Action<JsonObject>? editData, Func<BackendHost, PlayerHost, Task> body)
    {
        await using var backend = await BackendHost.StartAsync(paid: true, editData);
        var player = PlayerHost.Create(backend);
        try
        {
            await OnlineWithMusicAsync(backend, player, zones: 2);
            await body(backend, player);
        }
        finally
        {
            await ((IAsyncDisposable)player.Services).DisposeAsync();
        }
    }

    /// <summary>Music streams playing now (announcement files excluded).</summary>
    public static IReadOnlyList<BassStandInChannel> Music(PlayerHost player) =>
        [.. PlaybackSupport.Playing(player).Where(c => !c.File!.Contains("announcement", StringComparison.OrdinalIgnoreCase))];

    public static IReadOnlyList<BassStandInChannel> Announcements(PlayerHost player) =>
        [.. PlaybackSupport.Streams(player).Where(c => c.File!.Contains("announcement", StringComparison.OrdinalIgnoreCase))];

    /// <summary>The announcement section of the data with one announcement changed.</summary>
    public static async Task PutAnnouncementAsync(BackendHost backend, Action<JsonObject> edit)
    {
        var data = (await backend.Admin.GetFromJsonAsync<JsonObject>("/admin/data"))!;
        var list = data["announcements"]!.AsArray();
        edit(list[0]!.AsObject());
        await backend.PutDataAsync("announcements", list);
    }

    /// <summary>
    /// Samples the volume of each zone's music mixer (where the schedule ducks) every 50 ms until
    /// disposed; the track fades on the streams below it do not count.
    /// </summary>
    public sealed class VolumeTrace : IDisposable
    {
        private readonly CancellationTokenSource _stop = new();
        private readonly Task _loop;
        public ConcurrentQueue<(int Mixer, float Volume, bool Announcing)> Samples { get; } = new();

        public VolumeTrace(PlayerHost player)
        {
            _loop = Task.Run(async () =>
            {
                while (!_stop.IsCancellationRequested)
                {
                    var channels = BassStandIn.Channels();
                    var announcing = Announcements(player).Any(a => a.State == "playing");
                    foreach (var mixer in Music(player).Select(c => c.Mixer).Distinct())
                        if (channels.FirstOrDefault(c => c.Handle == mixer) is { } m)
                            Samples.Enqueue((mixer, m.Volume, announcing));
                    try { await Task.Delay(50, _stop.Token); } catch (OperationCanceledException) { }
                }
            });
        }

        public float Min(int mixer) => Samples.Where(s => s.Mixer == mixer).Select(s => s.Volume).DefaultIfEmpty(1f).Min();

        public void Dispose()
        {
            _stop.Cancel();
            _loop.Wait();
        }
    }
}
