using FenvaLin.Player.Core.Data;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Control;

/// <summary>
/// The device's own control actions, asked for at the venue: each one goes to the server first and
/// is carried out here only once the server took it.
/// </summary>
public sealed class LocalControlService
{
    private readonly DeviceControlApi _api;
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<LocalControlService> _logger;

    public LocalControlService(DeviceControlApi api, IServiceScopeFactory scopeFactory,
        ILogger<LocalControlService> logger)
    {
        _api = api;
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    /// <summary>
    /// Unpairs the device at its own request. The server is told first; only when it took the
    /// unpair is <paramref name="resetToPairing"/> run, the same local reset an administrator's
    /// unpair runs. Offline and refused calls leave the pairing as it is.
    /// </summary>
    public async Task<ControlActionOutcome> UnpairFromDeviceAsync(Func<Task> resetToPairing,
        CancellationToken ct = default)
    {
        using (var scope = _scopeFactory.CreateScope())
        {
            var config = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>().GetConfigAsync(ct);
            if (config is not { IsPaired: true })
            {
                return ControlActionOutcome.NotPaired;
            }
        }

        var result = await _api.UnpairAsync(ct);
        switch (result.Outcome)
        {
            case ControlCallOutcome.Ok:
                _logger.LogWarning("Unpaired from the device - returning to pairing");
                // Not cancellable: the server has already let the device go.
                await resetToPairing();
                return ControlActionOutcome.Applied;
            case ControlCallOutcome.Unavailable:
                _logger.LogInformation("Unpair from the device not delivered - the device stays paired");
                return ControlActionOutcome.Offline;
            default:
                _logger.LogWarning("Unpair from the device refused ({Outcome} {Code})", result.Outcome,
                    result.ErrorCode ?? "no code");
                return ControlActionOutcome.Refused;
        }
    }
}
