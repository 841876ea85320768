using FenvaLin.Player.Host.Shell;
using Un4seen.Bass;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// Steps the playback tests share: pair a fresh player as the pairing page does (register,
/// the operator pairs the code, the status poll answers paired), then bring it up as the main
/// window does; and read what the audio stand-in plays out of one player's data folder.
/// </summary>
internal static class PlaybackSupport
{
    public static async Task<PlayerHost> PairAndStartAsync(BackendHost backend, IDictionary<string, string?>? settings = null)
    {
        var player = PlayerHost.Create(backend, settings: settings);
        await player.PairAsync(backend);
        Assert.True(await player.Get<PlayerLifecycleService>().StartAsync(), "online start");
        return player;
    }

    /// <summary>The streams of a file out of this player's folder, as the stand-in sees them now.</summary>
    public static IReadOnlyList<BassStandInChannel> Streams(PlayerHost player, string? state = null) =>
        BassStandIn.Channels().Where(c => c.Kind == "stream" && c.File is not null
            && c.File.StartsWith(player.Folder, StringComparison.Ordinal) && (state is null || c.State == state)).ToList();

    /// <summary>This player's streams that are playing now.</summary>
    public static IReadOnlyList<BassStandInChannel> Playing(PlayerHost player) => Streams(player, "playing");

    /// <summary>Shuts the player down as the desktop's exit does, then frees its provider.</summary>
    public static async Task StopAsync(PlayerHost player)
    {
        await player.Get<PlayerLifecycleService>().ShutdownAsync().WaitAsync(TimeSpan.FromSeconds(10));
        // The schedule engine is only IAsyncDisposable, so the provider goes the async way.
        await ((IAsyncDisposable)player.Services).DisposeAsync();
    }
}
