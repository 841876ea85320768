using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using FenvaLin.Backend.Stub;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// The backend stand-in (stubs/Backend) run in this process on free loopback ports, with a copy
/// of its data file and a work folder of its own. <c>paid: true</c> swaps its unpaid check-in
/// answer for a paid one — in test code only.
/// </summary>
public sealed class BackendHost : IAsyncDisposable
{
    private readonly WebApplicationFactory<Program> _factory;

    public string Url { get; }
    public int MqttPort { get; }
    public string DataFile { get; }
    public HttpClient Admin { get; }

    /// <summary>The stand-in's own services (its broker, store).</summary>
    public IServiceProvider Services => _factory.Services;

    private BackendHost(WebApplicationFactory<Program> factory, string url, int mqttPort, string dataFile)
    {
        _factory = factory;
        Url = url;
        MqttPort = mqttPort;
        DataFile = dataFile;
        Admin = new HttpClient { BaseAddress = new Uri(url) };
    }

    /// <param name="editData">Changes the copy of the data file before the stand-in reads it.</param>
    /// <param name="tokenLifetime">How long the tokens it issues are good for; a year when not given.</param>
    public static Task<BackendHost> StartAsync(bool paid = false, Action<JsonObject>? editData = null, TimeSpan? tokenLifetime = null)
    {
        var folder = TestEnvironment.NewFolder("backend");
        var source = Path.Combine(AppContext.BaseDirectory, "backend-data.json");
        var data = JsonNode.Parse(File.ReadAllText(File.Exists(source) ? source : FindRepoFile("stubs/Backend/backend-data.json")))!.AsObject();
        editData?.Invoke(data);
        var dataFile = Path.Combine(folder, "backend-data.json");
        File.WriteAllText(dataFile, data.ToJsonString());

        int httpPort = FreePort(), mqttPort = FreePort();
        var url = $"http://127.0.0.1:{httpPort}";
        // The stand-in reads its options from the command line or these variables; tests run one
        // at a time, so setting them here is safe.
        Environment.SetEnvironmentVariable("FENVALIN_BACKEND_DATA", dataFile);
        Environment.SetEnvironmentVariable("FENVALIN_BACKEND_WORK_DIR", Path.Combine(folder, "work"));
        Environment.SetEnvironmentVariable("FENVALIN_BACKEND_MQTT_PORT", mqttPort.ToString());
        Environment.SetEnvironmentVariable("FENVALIN_BACKEND_TOKEN_LIFETIME", tokenLifetime?.ToString("c"));
        var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b =>
        {
            b.UseSetting("urls", url);
            if (paid) b.ConfigureTestServices(s => s.AddSingleton<CheckinAnswers, PaidAnswers>());
        });
        factory.UseKestrel(httpPort);
        factory.StartServer();
        return Task.FromResult(new BackendHost(factory, url, mqttPort, dataFile));
    }

    /// <summary>Pairs the code as the operator would in the dashboard.</summary>
    public async Task PairAsync(string code)
    {
        using var response = await Admin.PostAsJsonAsync("/admin/pair", new { code });
        response.EnsureSuccessStatusCode();
    }

    /// <summary>What the player sent, of one kind (check-in, play-logs, delivery-reports, …).</summary>
    public async Task<JsonArray> RecordsAsync(string? kind = null) =>
        (await Admin.GetFromJsonAsync<JsonArray>(kind is null ? "/admin/records" : $"/admin/records?kind={kind}"))!;

    /// <summary>Rewrites one section of the data file, as <c>PUT /admin/data/{section}</c> does.</summary>
    public async Task PutDataAsync(string section, JsonNode value)
    {
        using var response = await Admin.PutAsJsonAsync($"/admin/data/{section}", value);
        response.EnsureSuccessStatusCode();
    }

    public async Task<JsonNode?> PostAsync(string path, object? body = null)
    {
        using var response = await Admin.PostAsJsonAsync(path, body ?? new { });
        response.EnsureSuccessStatusCode();
        var text = await response.Content.ReadAsStringAsync();
        return text.Length == 0 ? null : JsonNode.Parse(text);
    }

    public async ValueTask DisposeAsync()
    {
        Admin.Dispose();
        await _factory.DisposeAsync();
    }

    private static int FreePort()
    {
        using var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        return ((IPEndPoint)l.LocalEndpoint).Port;
    }

    internal static string FindRepoFile(string relative)
    {
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir is not null; dir = dir.Parent)
        {
            var candidate = Path.Combine(dir.FullName, relative);
            if (File.Exists(candidate)) return candidate;
        }
        throw new FileNotFoundException(relative);
    }

    /// <summary>The paid answer, for tests of playback only.</summary>
    private sealed class PaidAnswers(Store store) : CheckinAnswers(store)
    {
        public override string SubscriptionStatus => "active";
        public override bool LocationQuotaClosed => false;
    }
}

/// <summary>Ids in the stand-in's data file (stubs/Backend/backend-data.json) that tests name.</summary>
internal static class StandInData
{
    public static readonly Guid MainFloor = Guid.Parse("9af6c2fa-f475-55f6-9d5e-82f482278cdd");
    public static readonly Guid Terrace = Guid.Parse("682d2491-586f-50fd-9c5b-09118d7f9978");
    public static readonly Guid EveningLoungeId = Guid.Parse("48161460-d453-52bb-8f94-126eecb39a55");
    /// <summary>The track files of Morning Acoustic (Main Floor's playlist) and Evening Lounge (the Terrace's).</summary>
    public static readonly string[] MorningAcoustic = ["c474474d-2537-5cec-b07a-938875e5cab8", "a189f5ad-a9b0-5991-bc30-ee09a98051ac", "ff50de9d-aeb7-50e0-a8a0-b00c15e843b3", "a5e740ce-ed47-5112-8276-9a5cd0aea798"];
    public static readonly string[] EveningLounge = ["f8ae03b3-ad81-5490-b705-6dc18c255b06", "dc622fc2-e92c-5a2a-899d-768e4bd5e4da", "2a2d29b7-e1e6-5338-99a3-a792b572abdd"];
}
