namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// What the device did, as it is reported in the activity feed. The member
/// names are the wire vocabulary of the feed.
/// </summary>
public enum ActivityEventType
{
    /// <summary>
    /// These member names are the feed's wire values; renaming one changes what the feed reports.
    /// </summary>
    TrackPlayed,
    AnnouncementPlayed,
    PrayerStarted,
    PrayerEnded,
    ScheduleSync,
    AnnouncementsSync,
    HoursSync,
    PrayerSync,

    // --- local-only (the most recent activity list) ----------------------
    AppStarted,
    ZonePaused,
    ZoneResumed,
    /// The cloud link changed state (lost / reconnecting / restored).
    ConnectionLost,
    /// The sound card disappeared or returned while a zone was running.
    AudioDeviceLost,
    /// A sync cycle failed outright (network, cloud error).
    SyncFailed,
    /// Downloading today's tracks or announcements failed.
    DownloadsFailed,
    /// The system blocked playback.
    PlaybackBlocked,
    /// An announcement had no file that would play.
    AnnouncementNoFile,
    /// An announcement could not be delivered.
    AnnouncementFailed,
    /// An announcement was lost: the zone is muted.
    AnnouncementZoneMuted,
    /// An announcement was lost: the zone is paused.
    AnnouncementZonePaused,
    /// An announcement played after its scheduled moment.
    AnnouncementLate,
}

/// Connection state toward the cloud, for the health indicator.
public enum ConnectionHealth
{
    Connected,
    Reconnecting,
    Lost,
}

/// Overall device health, for the health indicator.
public enum HealthLevel
{
    Healthy,
    NoZones,
    Checking,
    Warning,
    Problem,
}

/// A zone's audio device state.
public enum ZoneAudioState
{
    Ready,
    DeviceMissing,
    /// <summary>
    /// Unknown is reported for a non-resident zone when the device list is unreadable or empty.
    /// </summary>
    Unknown,
}
