namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// The pairing code retry policy, lifted out of <see cref="PairingCodeFlow"/> so it can be
/// pinned down on its own - a unit test can prove each rung without standing up a flow
/// and a CMS.
///
/// 5 seconds, then doubling to one minute: an outage costs a request a minute rather than
/// twelve, without a retry ever going away.
/// </summary>
public static class PairingCodeRetry
{
    /// <summary>
    /// Math.Max turns a count of 0 or below into the first rung, 5 s. The cap arrives at attempt 5,
    /// because 80 s is clamped to 60. Huge counts still clamp to 60.
    /// </summary>
    private const double FirstWaitSeconds = 5;
    private const double LongestWaitSeconds = 60;

    /// <param name="failedAttempts">How many requests have failed in a row, first = 1.</param>
    /// <remarks>
    /// 5 s after the first failure, then 10, 20, 40 and the 60 s cap.
    /// </remarks>
    public static TimeSpan Delay(int failedAttempts) =>
        TimeSpan.FromSeconds(Math.Min(FirstWaitSeconds * Math.Pow(2, Math.Max(0, failedAttempts - 1)), LongestWaitSeconds));
}
