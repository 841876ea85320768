using FenvaLin.Player.Core.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FenvaLin.Player.Core.Device;

/// <summary>
/// Repeats the device check-in on a slotted cadence, with jitter so a whole
/// site does not stampede the head at once.
/// </summary>
public sealed class PeriodicCheckinService : BackgroundService
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly CheckinConfig _config;
    private readonly ILogger<PeriodicCheckinService> _logger;
    private readonly Func<TimeSpan, CancellationToken, Task> _delay;
    private readonly Random _random = new();

    public PeriodicCheckinService(
        IServiceScopeFactory scopeFactory,
        IOptions<PlayerConfig> config,
        ILogger<PeriodicCheckinService> logger)
        : this(scopeFactory, config, logger, null)
    {
    }

    /// <param name="delay">Test seam - defaults to <see cref="Task.Delay(TimeSpan, CancellationToken)"/>.</param>
    internal PeriodicCheckinService(
        IServiceScopeFactory scopeFactory,
        IOptions<PlayerConfig> config,
        ILogger<PeriodicCheckinService> logger,
        Func<TimeSpan, CancellationToken, Task>? delay)
    {
        _scopeFactory = scopeFactory;
        // Read once at construction, so the interval and jitter stay fixed for the life of the
        // service.
        _config = config.Value.Checkin;
        _logger = logger;
        _delay = delay ?? Task.Delay;
    }

    /// <summary>
    /// Raised after each round that produced a <see cref="CheckinResult"/> -
    /// unpaired or offline rounds produce none and raise nothing.
    /// </summary>
    public event Func<CheckinResult, CancellationToken, Task>? CheckinCompleted;

    /// <summary>
    /// Gates a round before it runs. Unset, the round runs unconditionally.
    /// </summary>
    public Func<CancellationToken, Task<bool>>? RoundGate { get; set; }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // A zero or negative interval becomes 1 s so the loop never spins, and negative jitter
        // becomes 0.
        var interval = TimeSpan.FromSeconds(Math.Max(1, _config.IntervalSeconds));
        var jitter = TimeSpan.FromSeconds(Math.Max(0, _config.JitterSeconds));

        _logger.LogInformation(
            "Periodic check-in loop starting (interval {Interval}s, jitter up to {Jitter}s)",
            interval.TotalSeconds, jitter.TotalSeconds);

        // Random phase first: N builds booted together should not all check in
        // on the exact same tick.
        if (!await DelayAsync(RollDelay(TimeSpan.Zero, interval + jitter), stoppingToken))
            return;

        while (!stoppingToken.IsCancellationRequested)
        {
            await RunOnceAsync(stoppingToken);

            // Each gap falls in [interval, interval + jitter]: with 300 s and 60 s, it is between
            // 300 and 360 s.
            if (!await DelayAsync(RollDelay(interval, interval + jitter), stoppingToken))
                return;
        }
    }

    internal async Task<CheckinResult?> RunOnceAsync(CancellationToken ct)
    {
        try
        {
            // Copied once so a concurrent set cannot change the gate between the null check and
            // the call.
            var gate = RoundGate;
            // A gate that throws lands in the general catch and counts as a failed round.
            if (gate is not null && !await gate(ct))
            {
                _logger.LogDebug("Periodic check-in round skipped: the head's round gate is closed");
                return null;
            }

            // Fresh scope per round: the check-in service is scoped and must
            // not outlive the round it runs in.
            using var scope = _scopeFactory.CreateScope();
            var result = await scope.ServiceProvider
                .GetRequiredService<IDeviceCheckinService>()
                .CheckinAsync(ct);

            if (result is null)
            {
                _logger.LogDebug("Periodic check-in produced no result (offline or unpaired)");
                return null;
            }

            // Awaited so subscribers finish before the next round; with no
            // subscriber the result is just returned.
            var handlers = CheckinCompleted;
            if (handlers is not null)
                foreach (Func<CheckinResult, CancellationToken, Task> handler in handlers.GetInvocationList())
                    await handler(result, ct);

            return result;
        }
        // Cancellation is the loop's shutdown path, not a round failure.
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // A cancellation not caused by ct, such as a timeout, falls through to the general
            // catch instead.
            throw;
        }
        catch (Exception ex)
        {
            // One bad round (transient network error) must not kill the loop.
            _logger.LogWarning(ex, "Periodic check-in round failed - continuing with the next one");
            // Failed and skipped rounds both return null, and the loop then waits as usual.
            return null;
        }
    }

    /// <summary>
    /// Exposed for pinning the formula without the RNG - <paramref name="roll"/>
    /// is the uniform draw in [0,1] choosing a point in [min,max]. A degenerate
    /// range (jitter disabled) yields <paramref name="min"/>.
    /// </summary>
    internal static TimeSpan ComputeDelay(TimeSpan min, TimeSpan max, double roll)
    {
        if (max <= min) return min;
        // NextDouble stays in [0,1), so the clamp matters only for direct callers passing other
        // rolls.
        var clamped = Math.Clamp(roll, 0d, 1d);
        // With min 300 s, max 360 s and roll 0.5, this gives 300 + 30 = 330 s; the tick cast
        // truncates.
        return min + TimeSpan.FromTicks((long)((max - min).Ticks * clamped));
    }

    private TimeSpan RollDelay(TimeSpan min, TimeSpan max) => ComputeDelay(min, max, _random.NextDouble());

    /// <summary>False when the delay was cancelled - the loop should exit.</summary>
    private async Task<bool> DelayAsync(TimeSpan delay, CancellationToken ct)
    {
        try
        {
            await _delay(delay, ct);
            return true;
        }
        catch (OperationCanceledException)
        {
            // Any cancellation here ends the loop, even one not raised through ct.
            return false;
        }
    }
}
