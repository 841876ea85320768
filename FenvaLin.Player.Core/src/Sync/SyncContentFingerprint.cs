using System.Globalization;
using System.Text;

namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// The canonical content text a sync scope's revision describes.
///
/// Derived from the DELIVERED SYNC DATA - the same decoded <see cref="SyncState"/>
/// the consumer applies - never from raw re-fetched wire JSON.
/// </summary>
internal static class SyncContentFingerprint
{
    /// <summary>
    /// For throws for any scope not in this list.
    /// </summary>
    public static readonly string[] Scopes = ["schedule", "announcements", "hours", "prayer-times"];

    /// <summary>
    /// Deterministic text for one scope: tagged record lines in stable order,
    /// newline-terminated. Derived from the decoded <see cref="SyncState"/> in its
    /// canonical order (ids), so independent implementations converge.
    /// </summary>
    public static string For(string scope, SyncState state) => scope switch
    {
        "schedule" => Schedule(state),
        "announcements" => Announcements(state),
        "hours" => state.WorkingHoursJson ?? "",
        "prayer-times" => Prayer(state),
        _ => throw new ArgumentOutOfRangeException(nameof(scope), scope, null),
    };

    private static string Schedule(SyncState state)
    {
        // Schedules and PlaylistTracks are id-keyed dictionaries - wire order never
        // reaches the text; fingerprinting walks sorted ids instead.
        var text = new StringBuilder();
        var playlists = new SortedSet<Guid>();
        // ToArray takes a snapshot before sorting, so the walk never sees the dictionary change
        // mid-iteration.
        foreach (var (zoneId, blocks) in state.Schedules.ToArray().OrderBy(z => z.Key))
        {
            foreach (var b in blocks.ToArray().OrderBy(b => b.Id))
            {
                // Only playlists referenced by a block contribute tracks; tracks of unreferenced
                // playlists never change the text.
                playlists.Add(b.PlaylistId);
                Line(text, "block", zoneId, b.Id, b.PlaylistId, b.PlaylistName, b.Label,
                    Time(b.StartTime), Time(b.EndTime), b.DaysActive, b.DateFrom,
                    b.DateUntil, b.IsActive, b.ShuffleOnLoad, b.ShuffleOnEnd,
                    b.HasPriority, b.RuleChangeCutsTrack);
            }
        }

        foreach (var playlistId in playlists)
        {
            // A referenced playlist without tracks adds no lines.
            if (!state.PlaylistTracks.TryGetValue(playlistId, out var tracks)) continue;
            // Id breaks ties between equal SortOrder values, so the order stays deterministic.
            foreach (var t in tracks.ToArray().OrderBy(t => t.SortOrder).ThenBy(t => t.Id))
                Line(text, "track", playlistId, t.Id, t.SortOrder);
        }

        return text.ToString();
    }

    private static string Announcements(SyncState state)
    {
        var text = new StringBuilder();
        // Walked in id order - target zones sorted, trackCount included.
        foreach (var a in state.Announcements.ToArray().OrderBy(a => a.Id))
        {
            // A null and an empty TargetZoneIds give the same text.
            Line(text, "announcement", a.Id, a.Name, a.StartDate, a.EndDate,
                Time(a.StartTime), Time(a.EndTime), a.DaysActive, a.MusicVolume,
                a.AnnounceVolume, a.IntervalMinutes, a.IsActive, a.TrackCount,
                string.Join(',', (a.TargetZoneIds ?? []).Order()));
        }

        return text.ToString();
    }

    private static string Prayer(SyncState state)
    {
        var text = new StringBuilder();
        // The pause options are included so a changed option alone (with
        // unchanged times) changes the fingerprint.
        Line(text, "adhan", state.AdhanEnabled, state.PrayerPauseBefore, state.PrayerResumeAfter);

        // Keys ordinal-sorted over a snapshot of the dictionary.
        var prayerTimes = state.TodayPrayerTimes;
        if (prayerTimes is not null)
            foreach (var (key, value) in prayerTimes.ToArray().OrderBy(p => p.Key, StringComparer.Ordinal))
                Line(text, "prayer", key, Time(value));

        return text.ToString();
    }

    /// <summary>Seconds dropped so times compare as HH:mm.</summary>
    private static string? Time(string? time) => time is { Length: > 5 } ? time[..5] : time;

    private static void Line(StringBuilder text, params object?[] fields)
    {
        foreach (var f in fields)
            text.Append(Convert.ToString(f, CultureInfo.InvariantCulture)).Append('|');
        text.Append('\n');
    }
}
