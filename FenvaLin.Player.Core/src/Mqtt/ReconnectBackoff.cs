using System;

namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The MQTT reconnect schedule: 5s, 15s, 30s, then a constant 60s with a 20% random jitter
/// (the same device must not always retry at the exact same cadence).
/// </summary>
internal static class ReconnectBackoff
{
    private static readonly TimeSpan[] Steps =
    {
        TimeSpan.FromSeconds(5),
        TimeSpan.FromSeconds(15),
        TimeSpan.FromSeconds(30),
        TimeSpan.FromSeconds(60)
    };

    internal const double PlateauJitter = 0.2;

    /// <summary>Floor between two network-change wakeups acting on the reconnect loop.</summary>
    internal static readonly TimeSpan WakeCooldown = TimeSpan.FromSeconds(30);

    /// <param name="failures">Failed attempts so far (1 = just failed).</param>
    /// <param name="roll">Jitter source in [0,1); the caller passes Random.NextDouble().</param>
    internal static TimeSpan ComputeDelay(int failures, double roll)
    {
        // 0 or fewer failures clamp to the first step (5s). 2 gives 15s, 3 gives 30s, and 4 or
        // more stay on 60s.
        var index = Math.Clamp(failures, 1, Steps.Length) - 1;
        var delay = Steps[index];
        if (index < Steps.Length - 1)
            return delay;

        // The factor ranges 0.8 to 1.2: roll 0 gives 48s, roll 0.5 gives 60s, and roll 1 gives
        // 72s.
        var jitter = 1.0 + (2 * Math.Clamp(roll, 0.0, 1.0) - 1) * PlateauJitter;
        return TimeSpan.FromTicks((long)(delay.Ticks * jitter));
    }
}
