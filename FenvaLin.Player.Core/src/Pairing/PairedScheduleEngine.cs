using FenvaLin.Player.Core.Scheduling;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// Decorates <see cref="IScheduleEngine"/> with the <see cref="PairingGate"/>.
/// While the gate is open every call goes through to the inner engine. Once it has
/// closed the decorator skips every call the CMS pushes afterwards - a schedule rebuild
/// or a state resolution - so a stale push cannot drive the device while pairing is over.
/// <c>StopAsync</c> always goes through.
/// </summary>
public sealed class PairedScheduleEngine : IScheduleEngine
{
    private readonly IScheduleEngine _inner;
    private readonly PairingGate _gate;
    private readonly ILogger _logger;

    public PairedScheduleEngine(IScheduleEngine engine, PairingGate gate, ILogger logger)
    {
        _inner = engine;
        _gate = gate;
        _logger = logger;
    }

    /// <summary>
    /// IsStandby is read-only state, so it passes through even after the gate has closed.
    /// </summary>
    public bool IsStandby => _inner.IsStandby;

    public Task RebuildAllAsync(CancellationToken ct = default) =>
        WhilePaired(nameof(RebuildAllAsync), () => _inner.RebuildAllAsync(ct));

    public Task RebuildScheduleForZoneAsync(Guid zoneId, CancellationToken ct = default) =>
        WhilePaired(nameof(RebuildScheduleForZoneAsync), () => _inner.RebuildScheduleForZoneAsync(zoneId, ct));

    public Task RebuildAnnouncementsAsync(CancellationToken ct = default) =>
        WhilePaired(nameof(RebuildAnnouncementsAsync), () => _inner.RebuildAnnouncementsAsync(ct));

    public Task RebuildWorkingHoursAsync(CancellationToken ct = default) =>
        WhilePaired(nameof(RebuildWorkingHoursAsync), () => _inner.RebuildWorkingHoursAsync(ct));

    public Task RebuildPrayerTimesAsync(CancellationToken ct = default) =>
        WhilePaired(nameof(RebuildPrayerTimesAsync), () => _inner.RebuildPrayerTimesAsync(ct));

    public Task ResolveCurrentStateAsync(CancellationToken ct = default) =>
        WhilePaired(nameof(ResolveCurrentStateAsync), () => _inner.ResolveCurrentStateAsync(ct));

    //The host just paused or is shutting down; there is nothing to resume, so let the
    //engine finish regardless of whether the pairing still holds.
    public Task StopAsync(CancellationToken ct = default) => _inner.StopAsync(ct);

    //Runs the call only while the pairing still holds; otherwise it is skipped outright -
    //the start delegate never runs, so no pipeline is even built.
    private Task WhilePaired(string call, Func<Task> start)
    {
        // The gate is checked once, when the call arrives. A call that started while the gate was
        // open runs to its end even if the gate closes partway through.
        if (_gate.IsOpen)
            return start();

        _logger.LogInformation(
            "Schedule engine: {Call} skipped, the pairing has ended",
            call);
        // A skipped call completes successfully, so a caller that awaits it sees neither a fault
        // nor a cancellation.
        return Task.CompletedTask;
    }
}
