using System.Net;
using System.Text;
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Tests.Support;

/// <summary>
/// The core's pairing and check-in services over a data folder of their own, with the
/// <c>PlayerApi</c> client answered by <see cref="Answer"/> in place of a backend: for the
/// answers the stand-in never gives (clone refusals, rejections, outages, short-lived codes).
/// </summary>
internal sealed class PairingApi : IAsyncDisposable
{
    private readonly ServiceProvider _provider;

    /// <summary>Every request sent, as "METHOD url", with its body.</summary>
    public List<(string Call, string Body)> Calls { get; } = new();

    /// <summary>Answers one request; the default says 503 to everything.</summary>
    public Func<HttpRequestMessage, string, HttpResponseMessage> Answer { get; set; } =
        (_, _) => new HttpResponseMessage(HttpStatusCode.ServiceUnavailable);

    public IServiceProvider Services => _provider;

    private PairingApi(ServiceProvider provider) => _provider = provider;

    public static async Task<PairingApi> CreateAsync(TimeProvider? clock = null)
    {
        var folder = TestEnvironment.NewFolder("pairing-api");
        var config = TestEnvironment.CoreSettings(folder, "http://127.0.0.1:9");
        PairingApi? api = null;
        var services = new ServiceCollection();
        services.AddLogging(l => l.SetMinimumLevel(LogLevel.Warning));
        services.AddPlayerCore(config);
        if (clock is not null) services.AddSingleton(clock);
        services.AddHttpClient("PlayerApi").ConfigurePrimaryHttpMessageHandler(() => new Handler(() => api!));
        api = new PairingApi(services.BuildServiceProvider());
        await HeadlessSchemaBootstrap.RunAsync(api.Services);
        return api;
    }

    public static HttpResponseMessage Json(HttpStatusCode status, string json) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    /// <summary>Runs one call on a scoped service, as the program's callers do.</summary>
    public async Task<T> With<TService, T>(Func<TService, Task<T>> call) where TService : notnull
    {
        using var scope = _provider.CreateScope();
        return await call(scope.ServiceProvider.GetRequiredService<TService>());
    }

    public ValueTask DisposeAsync() => _provider.DisposeAsync();

    private sealed class Handler(Func<PairingApi> api) : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
        {
            var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(ct);
            var owner = api();
            lock (owner.Calls) owner.Calls.Add(($"{request.Method} {request.RequestUri!.GetLeftPart(UriPartial.Path)}", body));
            return owner.Answer(request, body);
        }
    }
}
