/*
 * Holds check-in timing settings, defaulting to a 60-second interval and 15-second jitter.
 */
namespace FenvaLin.Player.Core.Configuration;

public class CheckinConfig
{
    public int IntervalSeconds { get; set; } = 60;

    public int JitterSeconds { get; set; } = 15;
}
