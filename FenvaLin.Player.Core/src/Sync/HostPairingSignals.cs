using FenvaLin.Player.Core.Device;
using FenvaLin.Player.Core.Mqtt;
using FenvaLin.Player.Core.Pairing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The signals that end or confirm the pairing: an administrator's unpair command, a deleted
/// location, and check-in answers. An end goes to the host's <c>endPairing</c>; a confirmed
/// pairing runs the check-in reconcile of <see cref="HostSyncSignals"/>.
/// </summary>
public sealed class HostPairingSignals
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly IMqttService _mqtt;
    private readonly MqttCommandHandler _commands;
    private readonly HostSyncSignals _syncSignals;
    private readonly Func<string, Task> _endPairing;
    private readonly ILogger _logger;

    public HostPairingSignals(
        IServiceScopeFactory scopeFactory,
        IMqttService mqtt,
        MqttCommandHandler commands,
        HostSyncSignals syncSignals,
        Func<string, Task> endPairing,
        ILogger logger)
    {
        _scopeFactory = scopeFactory;
        _mqtt = mqtt;
        _commands = commands;
        _syncSignals = syncSignals;
        _endPairing = endPairing;
        _logger = logger;
    }

    public void Bind()
    {
        // Awaited by the command handler, which has already reported the command done.
        _commands.UnpairRequested += _endPairing;

        _mqtt.LocationDeletedReceived += async (_, args) =>
        {
            // An event handler has no caller to observe a failure, so it is caught here.
            try
            {
                await _endPairing($"Location {args.LocationId} deleted");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ending the pairing after a location delete failed");
            }
        };
    }

    /// <summary>
    /// Handler for <see cref="PeriodicCheckinService.CheckinCompleted"/>: an Unpaired answer ends
    /// the pairing, a Paired one runs the check-in reconcile.
    /// </summary>
    public async Task OnPeriodicCheckinAsync(CheckinResult result, CancellationToken ct)
    {
        switch (await DecideAsync(result))
        {
            case CheckinAction.Unpair:
                _logger.LogWarning("Check-in answered {Status} - ending the pairing", result.PairingStatus);
                await _endPairing("Unpaired by administrator (check-in)");
                break;
            case CheckinAction.Reconcile:
                _syncSignals.OnCheckinPaired();
                break;
        }
    }

    /// <summary>
    /// Checks in once at start. True when the answer is Unpaired, so the caller ends the pairing;
    /// no answer (offline) keeps it.
    /// </summary>
    public async Task<bool> StartupCheckinEndsPairingAsync(CancellationToken ct)
    {
        CheckinResult? result;
        using (var scope = _scopeFactory.CreateScope())
        {
            result = await scope.ServiceProvider.GetRequiredService<IDeviceCheckinService>().CheckinAsync(ct);
        }

        if (result is null)
        {
            return false;
        }

        return await DecideAsync(result) == CheckinAction.Unpair;
    }

    // The answer counts only while the device is still paired locally, so a round that lands after
    // an unpair changes nothing.
    private async Task<CheckinAction> DecideAsync(CheckinResult result)
    {
        using var scope = _scopeFactory.CreateScope();
        var paired = await scope.ServiceProvider.GetRequiredService<IPairingService>().IsPairedAsync();
        return CheckinDecision.Decide(result.PairingStatus, paired);
    }
}
