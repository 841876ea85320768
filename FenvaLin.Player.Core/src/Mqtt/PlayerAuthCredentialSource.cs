using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// Production credential source: PlayerAuthService is scoped (it holds the player's
/// IHttpClientFactory client), so a long-lived singleton pulls a fresh one per refresh rather
/// than capturing one that is meant to be short-lived.
/// </summary>
public sealed class PlayerAuthCredentialSource : IMqttCredentialSource
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<PlayerAuthCredentialSource> _logger;

    public PlayerAuthCredentialSource(IServiceScopeFactory scopeFactory, ILogger<PlayerAuthCredentialSource> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public async Task<MqttConnectionInfo?> RefreshAsync(CancellationToken ct = default)
    {
        try
        {
            // A fresh scope per refresh, disposed when the call ends, so the scoped
            // PlayerAuthService and its HTTP client live only for this refresh.
            using var scope = _scopeFactory.CreateScope();
            var auth = scope.ServiceProvider.GetRequiredService<PlayerAuthService>();
            return await auth.AuthenticateAsync(ct);
        }
        catch (Exception ex)
        {
            _logger.LogWarning("MQTT credential refresh failed: {Message}", ex.Message);
            return null;
        }
    }
}
