/*
 * Builds the connection badge's label and connected flag, and formats an elapsed time as one or
 * two units from caller-supplied format strings.
 */
namespace FenvaLin.Player.Host.Shell;

public static class ConnectionBadge
{
    public const string OffClass = "off";

    public static (string Label, bool Connected) For(bool mqttConnected, string connectedText,
        string disconnectedText, string connectedFor)
    {
        // Only the connected label carries the connectedFor text, joined by " · ".
        return mqttConnected
            ? (connectedText + " · " + connectedFor, true)
            : (disconnectedText, false);
    }

    /// <summary>Localised compact elapsed time ("2d 5h", "6h 54m", "30m", "42s").</summary>
    public static string Elapsed(TimeSpan t, string daysFormat, string hoursFormat,
        string minutesFormat, string secondsFormat)
    {
        // A negative span is clamped so it formats as zero seconds.
        if (t < TimeSpan.Zero) t = TimeSpan.Zero;
        // For 2 days 5 hours 30 minutes, days gets 2 and hours gets 5; the minutes are dropped.
        if (t.TotalDays >= 1)
            return string.Format(daysFormat, (int)t.TotalDays) + " " + string.Format(hoursFormat, t.Hours);
        if (t.TotalHours >= 1)
            return string.Format(hoursFormat, (int)t.TotalHours) + " " + string.Format(minutesFormat, t.Minutes);
        if (t.TotalMinutes >= 1)
            return string.Format(minutesFormat, (int)t.TotalMinutes);
        return string.Format(secondsFormat, (int)t.TotalSeconds);
    }
}
