using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Parses WorkingHours JSON into per-day (DayOfWeek, OpenTime, CloseTime) tuples.
/// Returns null when the JSON cannot be read.
/// </summary>
public static class WorkingHoursParser
{
    /// <summary>
    /// Parses <paramref name="json"/>. Return value semantics:
    ///  null                — malformed JSON.
    ///  []  (empty list)    — no day with usable open and close times.
    ///  [ ... ]             — per-day schedule.
    ///
    /// Wire formats accepted for each day:
    ///   Short form:   "mon": { "open": "09:00", "close": "18:00" }
    ///   C# property:  "Monday": { "IsOpen": true, "OpenTime": "09:00:00", "CloseTime": "18:00:00" }
    /// </summary>
    public static List<(DayOfWeek day, TimeOnly open, TimeOnly close)>? Parse(string json)
    {
        // Any throw inside makes the whole document unreadable. That covers bad JSON, a root that
        // is not an object, or one field of the wrong type, such as a number where a time string
        // is expected.
        try
        {
            var result = new List<(DayOfWeek, TimeOnly, TimeOnly)>();
            using var doc = JsonDocument.Parse(json);
            var root = doc.RootElement;

            foreach (var prop in root.EnumerateObject())
            {
                // Unknown keys are skipped. "mon" and "Monday" map to the same day, so a document
                // with both yields two entries for that day.
                if (!DayMapping.TryGetValue(prop.Name, out var dow)) continue;
                var dayEl = prop.Value;
                if (dayEl.ValueKind != JsonValueKind.Object) continue;

                // The short form wins: when open and close are both present, IsOpen is never read.
                if (dayEl.TryGetProperty("open", out var openEl) && dayEl.TryGetProperty("close", out var closeEl))
                {
                    // TryParse handles HH:mm and HH:mm:ss.
                    if (!TimeOnly.TryParse(openEl.GetString(), out var o)) continue;
                    if (!TimeOnly.TryParse(closeEl.GetString(), out var c)) continue;
                    // A close not after the open is kept as it is, because nothing here orders or
                    // checks the pair.
                    result.Add((dow, o, c));
                    continue;
                }

                // A missing IsOpen counts as open, and only an explicit false skips the day.
                if (dayEl.TryGetProperty("IsOpen", out var isOpenEl) && !isOpenEl.GetBoolean()) continue;
                if (!dayEl.TryGetProperty("OpenTime", out var oEl) || !dayEl.TryGetProperty("CloseTime", out var cEl)) continue;
                if (!TimeOnly.TryParse(oEl.GetString(), out var op)) continue;
                if (!TimeOnly.TryParse(cEl.GetString(), out var cl)) continue;
                result.Add((dow, op, cl));
            }

            return result;
        }
        catch
        {
            return null;  // malformed
        }
    }

    private static readonly Dictionary<string, DayOfWeek> DayMapping = new(StringComparer.OrdinalIgnoreCase)
    {
        ["mon"] = DayOfWeek.Monday,    ["monday"] = DayOfWeek.Monday,
        ["tue"] = DayOfWeek.Tuesday,   ["tuesday"] = DayOfWeek.Tuesday,
        ["wed"] = DayOfWeek.Wednesday, ["wednesday"] = DayOfWeek.Wednesday,
        ["thu"] = DayOfWeek.Thursday,  ["thursday"] = DayOfWeek.Thursday,
        ["fri"] = DayOfWeek.Friday,    ["friday"] = DayOfWeek.Friday,
        ["sat"] = DayOfWeek.Saturday,  ["saturday"] = DayOfWeek.Saturday,
        ["sun"] = DayOfWeek.Sunday,    ["sunday"] = DayOfWeek.Sunday,
    };
}
