namespace FenvaLin.Player.Core.Sync;

/// <summary>A scheduled announcement as broadcast by the server.</summary>
public record AnnouncementDto(
    Guid Id,
    string Name,
    string StartDate,
    string EndDate,
    string StartTime,
    string EndTime,
    int DaysActive,
    int MusicVolume,
    int AnnounceVolume,
    int? IntervalMinutes,
    bool IsActive,
    Guid[] TargetZoneIds,
    int TrackCount);
