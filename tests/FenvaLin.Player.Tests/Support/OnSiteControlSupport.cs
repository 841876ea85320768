using System.Net.Http.Json;
using System.Text.Json.Nodes;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Sync;
using FenvaLin.Player.Host.Shell;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// For the on-site control tests: the site policy set at the stand-in as the panel
/// sets it, and a player paired and started the way the pairing page and the main window do it.
/// </summary>
internal static class OnSiteControlSupport
{

    /// <summary><c>PUT /admin/policy</c>; <paramref name="pin"/> null leaves the site without a PIN.</summary>
    public static async Task SetPolicyAsync(this BackendHost backend, string mode, string? pin, bool announcementMuteVisible = false)
    {
        using var response = await backend.Admin.PutAsJsonAsync("/admin/policy", new { mode, pin = pin ?? "", announcementMuteVisible });
        response.EnsureSuccessStatusCode();
    }

    /// <summary>Registers, has the operator pair the code, confirms it and starts the player.</summary>
    public static async Task<PairedPlayer> PairedPlayerAsync(BackendHost backend)
    {
        var player = PlayerHost.Create(backend);
        await player.PairAsync(backend);
        await player.Get<PlayerLifecycleService>().StartAsync();
        var mqtt = player.Get<IMqttService>();
        var sync = player.Get<ISyncService>();
        await PlayerHost.WaitUntil(() => mqtt.IsConnected && sync.State.Zones.Count == 2, what: "the player online with its zones");
        return new PairedPlayer(player);
    }

    /// <summary>The zone-state writes the stand-in took for one zone, oldest first (their bodies).</summary>
    public static async Task<List<JsonNode>> ZoneWritesAsync(this BackendHost backend, Guid zoneId) =>
        (await backend.RecordsAsync("zone-state"))
            .Where(r => (string?)r!["body"]!["zoneId"] == zoneId.ToString())
            .Select(r => r!["body"]!["body"]!)
            .ToList();

    /// <summary>The player's own control calls the stand-in took (op "pin", "pin-remove", "mode", "unpair", "applied-version").</summary>
    public static async Task<List<string>> ControlOpsAsync(this BackendHost backend) =>
        (await backend.RecordsAsync("control")).Select(r => (string)r!["body"]!["op"]!).ToList();
}

/// <summary>
/// A started player that shuts down as the desktop does at exit, then disposes its provider
/// asynchronously (the schedule engine is only async-disposable), so no engine of one test plays
/// on into the next.
/// </summary>
internal sealed class PairedPlayer(PlayerHost host) : IAsyncDisposable
{
    public PlayerHost Host => host;
    public IServiceProvider Services => host.Services;
    public string Folder => host.Folder;

    public T Get<T>() where T : notnull => host.Get<T>();

    public async ValueTask DisposeAsync()
    {
        try { await Get<PlayerLifecycleService>().ShutdownAsync().WaitAsync(TimeSpan.FromSeconds(10)); }
        catch (Exception) { /* a test that failed mid-way still frees its provider */ }
        // A part disposed twice by the container must not hide what the test itself found.
        try { await host.DisposeAsync(); }
        catch (ObjectDisposedException) { }
    }
}
