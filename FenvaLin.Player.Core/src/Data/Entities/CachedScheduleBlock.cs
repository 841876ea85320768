/*
 * Cached schedule rule tying a zone to a playlist between StartTime and EndTime (strings
 * defaulting to "00:00"), on DaysActive days, optionally within DateFrom and DateUntil, with
 * shuffle and priority flags; PlaylistName here feeds PlayerDbContext.PlaylistNameAsync.
 */
namespace FenvaLin.Player.Core.Data.Entities;

public class CachedScheduleBlock
{
    public Guid Id { get; set; }
    public Guid ZoneId { get; set; }
    public Guid PlaylistId { get; set; }

    public string? PlaylistName { get; set; }
    public string StartTime { get; set; } = "00:00";
    public string EndTime { get; set; } = "00:00";

    public int DaysActive { get; set; } = 127;
    public bool IsActive { get; set; } = true;
    public string? Label { get; set; }

    public string? DateFrom { get; set; }
    public string? DateUntil { get; set; }
    public bool ShuffleOnLoad { get; set; }
    public bool ShuffleOnEnd { get; set; }

    public bool RuleChangeCutsTrack { get; set; }
    public bool HasPriority { get; set; }
    public DateTime UpdatedAt { get; set; } = DateTime.UtcNow;
}
