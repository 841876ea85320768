/*
 * Default and maximum durations in seconds for the duck, hold and restore phases, each maximum
 * enforced by an inclusive range check.
 */
namespace FenvaLin.SharedKernel.Announcements;

public static class AnnouncementDuckTiming
{
    public const int DuckDefaultSeconds = 1;
    public const int HoldDefaultSeconds = 1;
    public const int RestoreDefaultSeconds = 2;

    public const int DuckMaxSeconds = 5;
    public const int HoldMaxSeconds = 10;
    public const int RestoreMaxSeconds = 10;

    /// <summary>
    /// Zero passes and the maximum is inclusive: 5 is a valid duck, while 6 or -1 is not.
    /// </summary>
    public static bool IsValidDuck(int seconds) => seconds is >= 0 and <= DuckMaxSeconds;
    public static bool IsValidHold(int seconds) => seconds is >= 0 and <= HoldMaxSeconds;
    public static bool IsValidRestore(int seconds) => seconds is >= 0 and <= RestoreMaxSeconds;
}
