/*
 * Locally cached announcement keyed by Id: its name, string-typed date and time bounds, active
 * days, music and announce volumes (both defaulting to 100), an optional interval, target zone ids
 * and a track count.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedAnnouncement
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? StartDate { get; set; }
    public string? EndDate { get; set; }
    public string? StartTime { get; set; }
    public string? EndTime { get; set; }
    public int DaysActive { get; set; } = 127;
    public int MusicVolume { get; set; } = 100;
    public int AnnounceVolume { get; set; } = 100;
    public int? IntervalMinutes { get; set; }

    public string? TargetZoneIds { get; set; }
    public bool IsActive { get; set; } = true;

    public int TrackCount { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
