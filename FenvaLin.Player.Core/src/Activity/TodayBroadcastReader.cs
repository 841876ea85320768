/*
 * Builds today's per-zone airtime summary from the play log. One query reads every non-skipped
 * play since the start of the location day, ordered by time, and the zones in the sync state are
 * then filtered and summarised against it. A zone is kept when it is active or has at least one
 * play today. Music plays, those without an announcement, are merged into airtime spans, while
 * announcements are only counted. The first-seen moment comes from the optional ZoneFirstSeen
 * store and is null when none is given.
 */
using FenvaLin.Player.Core.Data;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Scheduling;
using FenvaLin.Player.Core.Sync;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Today's on-air record — what aired on the device in its location day: every
/// active zone, each zone's stretches of airtime, plus every inactive zone
/// that aired today.
/// </summary>
public sealed class TodayBroadcastReader
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ISyncService _sync;
    private readonly TimeProvider _clock;
    private readonly ZoneFirstSeen? _firstSeen;

    public TodayBroadcastReader(
        IServiceScopeFactory scopeFactory, ISyncService sync, TimeProvider clock, ZoneFirstSeen? firstSeen = null)
    {
        _scopeFactory = scopeFactory;
        _sync = sync;
        _clock = clock;
        _firstSeen = firstSeen;
    }

    public async Task<IReadOnlyList<ZoneBroadcast>> ReadAsync(CancellationToken ct = default)
    {
        var from = LocationDay.Start(_clock).UtcDateTime;
        using var scope = _scopeFactory.CreateScope();
        var rows = await scope.ServiceProvider.GetRequiredService<PlayerDbContext>()
            .PlayLogs.AsNoTracking()
            .Where(p => p.PlayedAt >= from && !p.Skipped)
            .OrderBy(p => p.PlayedAt)
            .Select(p => new { p.ZoneId, p.AnnouncementId, p.PlayedSeconds, p.PlayedAt })
            .ToListAsync(ct);
        // Zones with at least one play today, including announcements, so an inactive zone that
        // aired still appears.
        var played = rows.Select(r => r.ZoneId).ToHashSet();

        return _sync.State.Zones
            .Where(z => z.Value.IsActive || played.Contains(z.Key))
            .Select(zone =>
            {
                var mine = rows.Where(r => r.ZoneId == zone.Key).ToList();
                var music = mine.Where(r => r.AnnouncementId is null).ToList();
                var spans = new List<BroadcastSpan>();
                foreach (var row in music)
                {
                    // Marks PlayedAt as UTC so the span times line up with the UTC day start used
                    // in the query.
                    var start = new DateTimeOffset(
                        DateTime.SpecifyKind(row.PlayedAt, DateTimeKind.Utc));
                    var end = start.AddSeconds(row.PlayedSeconds);
                    // A play starting within SpanGap of the last span's end extends that span. For
                    // example, a span ending 10:03:00 and a 200 s play at 10:03:45 give an end of
                    // 10:07:05. Rows are sorted by PlayedAt, so only the last span needs checking.
                    if (spans.Count > 0 && start - spans[^1].End <= SpanGap)
                        spans[^1] = spans[^1] with { End = end > spans[^1].End ? end : spans[^1].End };
                    else
                        spans.Add(new BroadcastSpan(start, end));
                }
                return new ZoneBroadcast(
                    zone.Key,
                    zone.Value.Name,
                    music.Sum(t => t.PlayedSeconds),
                    music.Count,
                    mine.Count - music.Count,
                    spans,
                    _firstSeen?.Of(zone.Key));
            })
            .ToList();
    }

    private static readonly TimeSpan SpanGap = TimeSpan.FromSeconds(60);
}
