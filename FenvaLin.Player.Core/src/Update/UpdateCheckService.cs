using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Update;

/// <summary>
/// Asks the <see cref="IUpdateProvider"/> for a newer version at start and every
/// <see cref="CheckInterval"/> after, and hands each finding to <see cref="UpdateCoordinator"/>,
/// which publishes it (Available, Snoozed or Idle) and marks the check. While a snooze of the
/// version on offer runs, the next check comes when it ends if that is sooner.
/// </summary>
public sealed class UpdateCheckService : BackgroundService
{
    /// <summary>The time between two checks.</summary>
    public static readonly TimeSpan CheckInterval = TimeSpan.FromHours(6);

    private readonly IUpdateProvider _provider;
    private readonly UpdateCoordinator _coordinator;
    private readonly UpdateStateService _state;
    private readonly ILogger<UpdateCheckService> _logger;
    private readonly Func<TimeSpan, CancellationToken, Task> _delay;

    public UpdateCheckService(
        IUpdateProvider provider,
        UpdateCoordinator coordinator,
        UpdateStateService state,
        ILogger<UpdateCheckService> logger)
        : this(provider, coordinator, state, logger, null)
    {
    }

    /// <param name="delay">Test seam - defaults to <see cref="Task.Delay(TimeSpan, CancellationToken)"/>.</param>
    internal UpdateCheckService(
        IUpdateProvider provider,
        UpdateCoordinator coordinator,
        UpdateStateService state,
        ILogger<UpdateCheckService> logger,
        Func<TimeSpan, CancellationToken, Task>? delay)
    {
        _provider = provider;
        _coordinator = coordinator;
        _state = state;
        _logger = logger;
        _delay = delay ?? Task.Delay;
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            await CheckOnceAsync(stoppingToken);
            try
            {
                await _delay(NextDelay(DateTimeOffset.UtcNow), stoppingToken);
            }
            catch (OperationCanceledException)
            {
                return;
            }
        }
    }

    /// <summary>One check; a failure is logged and leaves the state as it was.</summary>
    internal async Task CheckOnceAsync(CancellationToken ct)
    {
        try
        {
            var found = await _provider.CheckAsync(ct);
            _coordinator.ApplyCheck(found);
            _logger.LogInformation("Update check done: {Result}", found is null ? "no update" : found.Version);
        }
        catch (OperationCanceledException) when (ct.IsCancellationRequested)
        {
            // Shutting down.
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Update check failed - trying again at the next check");
        }
    }

    /// <summary>The regular interval, or the end of a running snooze when that comes first.</summary>
    internal TimeSpan NextDelay(DateTimeOffset now)
    {
        if (_state.Current is UpdateState.Snoozed snoozed && snoozed.Until - now < CheckInterval)
            return snoozed.Until - now > TimeSpan.Zero ? snoozed.Until - now + TimeSpan.FromSeconds(1) : TimeSpan.FromSeconds(1);
        return CheckInterval;
    }
}
