namespace FenvaLin.Player.Core.Sync;

/// <summary>
/// Holds the latest synced data from the API for use by the player UI.
/// </summary>
public class SyncState
{
    /// <summary>
    /// The collections start empty rather than null on a new instance. Their setters are public, so
    /// whole replacements are possible.
    /// </summary>
    public Dictionary<Guid, List<ScheduleBlockDto>> Schedules { get; set; } = new();
    public List<AnnouncementDto> Announcements { get; set; } = new();
    public string? WorkingHoursJson { get; set; }
    public Dictionary<Guid, ZoneInfoDto> Zones { get; set; } = new(); // zone ID → zone info
    public Dictionary<string, long> LastSyncTimestamps { get; set; } = new(); // "schedule_{zoneId}" → Unix ms
    public Dictionary<Guid, List<SyncTrackDto>> PlaylistTracks { get; set; } = new();
    public Dictionary<Guid, List<SyncAnnouncementTrackDto>> AnnouncementTracks { get; set; } = new();
    /// <summary>
    /// Stays false until set, so a null WorkingHoursJson alone does not show whether a fetch has
    /// happened.
    /// </summary>
    public bool HasFetchedWorkingHours { get; set; } = false;

    /// <summary>Set once the first announcements fetch completes.</summary>
    public bool HasFetchedAnnouncements { get; set; } = false;

    /// <summary>
    /// Total size of track files synced to this player in bytes.
    /// </summary>
    public long TotalTrackSizeBytes { get; set; }

    /// <summary>
    /// Whether the player has any tracks synced. When false, tracks need to be fetched.
    /// </summary>
    public bool HasTracksSynced => PlaylistTracks.Any(kv => kv.Value.Count > 0) ||
                                   AnnouncementTracks.Any(kv => kv.Value.Count > 0);

    /// <summary>Adhan master switch, delivered with the player settings.</summary>
    public bool AdhanEnabled { get; set; }

    // Prayer-time defaults for pre-sync startup.
    public int PrayerPauseBefore { get; set; } = 5;
    /// <summary>
    /// Defaults match PrayerPauseBefore, so pause and resume stay symmetric until the server sends
    /// values.
    /// </summary>
    public int PrayerResumeAfter { get; set; } = 5;

    /// <summary>Today's prayer times synced from the server, keyed by prayer name (e.g. "Fajr" → "05:30"). Null until sync completes.</summary>
    public Dictionary<string, string>? TodayPrayerTimes { get; set; }
}

/// <summary>
/// FadeDuration falls back to 3 when the caller omits it.
/// </summary>
public record ZoneInfoDto(string Name, int Volume, bool IsActive, string AudioDevice, string AudioOutput, string AgcPreset, int FadeDuration = 3);

/// <summary>
/// Schedule block from the API's /api/player/schedule/{zoneId} endpoint.
/// </summary>
public record ScheduleBlockDto(
    Guid Id,
    Guid ZoneId,
    Guid PlaylistId,
    string PlaylistName,
    string Label,
    string StartTime,
    string EndTime,
    int DaysActive,
    string? DateFrom,
    string? DateUntil,
    bool IsActive,
    bool ShuffleOnEnd,
    bool HasPriority,
    bool ShuffleOnLoad = false,
    bool RuleChangeCutsTrack = false)
{
    /// <summary>
    /// Copies each field one to one. A new DTO parameter not added here is dropped from the local
    /// cache.
    /// </summary>
    public FenvaLin.Player.Core.Data.Entities.CachedScheduleBlock ToCached() => new()
    {
        Id = Id,
        ZoneId = ZoneId,
        PlaylistId = PlaylistId,
        PlaylistName = PlaylistName,
        Label = Label,
        StartTime = StartTime,
        EndTime = EndTime,
        DaysActive = DaysActive,
        DateFrom = DateFrom,
        DateUntil = DateUntil,
        IsActive = IsActive,
        ShuffleOnLoad = ShuffleOnLoad,
        ShuffleOnEnd = ShuffleOnEnd,
        HasPriority = HasPriority,
        RuleChangeCutsTrack = RuleChangeCutsTrack,
    };
}
