using System.Linq;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Local midnight of the location's today, carrying the local zone's offset even across DST:
/// midnight on a fall-back boundary exists twice, and the earlier instant is the one to take.
/// </summary>
public static class LocationDay
{
    public static DateTimeOffset Start(TimeProvider clock)
    {
        var zone = clock.LocalTimeZone;
        var midnight = TimeZoneInfo
            .ConvertTime(clock.GetUtcNow(), zone)
            .DateTime.Date;
        // On an ambiguous midnight the larger offset is the earlier UTC instant: with +02:00 and
        // +01:00 both possible, +02:00 puts midnight an hour sooner.
        var offset = zone.IsAmbiguousTime(midnight)
            ? zone.GetAmbiguousTimeOffsets(midnight).Max()
            : zone.GetUtcOffset(midnight);
        return new DateTimeOffset(midnight, offset);
    }
}
