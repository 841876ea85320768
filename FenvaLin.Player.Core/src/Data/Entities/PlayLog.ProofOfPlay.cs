namespace FenvaLin.Player.Core.Data.Entities;

/// <summary>
/// One recorded play. For an announcement play <see cref="PlayLog.TrackId"/>
/// stays null (announcements are not catalogue tracks) and
/// <see cref="PlayLog.AnnouncementId"/> carries the catalogue announcement
/// id instead.
/// </summary>
public class PlayLog
{
    /// <summary>
    /// <see cref="PlayLog.Source"/> value for announcement plays.
    /// </summary>
    public const string AnnouncementSource = "announcement";

    /// <summary>
    /// Generated on the player, so a row has its id before it is stored or uploaded.
    /// </summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid ZoneId { get; set; }
    public Guid? TrackId { get; set; }

    /// <summary>
    /// The catalogue announcement that played, when
    /// <see cref="Source"/> is <see cref="AnnouncementSource"/> - so proof
    /// of play can report per-announcement without parsing
    /// <see cref="TrackTitle"/>.
    /// </summary>
    public Guid? AnnouncementId { get; set; }
    /// <summary>
    /// Check for announcements against AnnouncementSource rather than a repeated literal.
    /// </summary>
    public string Source { get; set; } = "schedule"; // schedule, manual, announcement
    public string? TrackTitle { get; set; }
    public string? ArtistName { get; set; }
    public int DurationSeconds { get; set; } // Actual track duration
    /// <summary>
    /// Can be below DurationSeconds on skip, error or interruption: a track skipped at 45 of 210
    /// seconds logs 210 and 45.
    /// </summary>
    public int PlayedSeconds { get; set; }   // How long it actually played before end
    /// <summary>
    /// Defaults to construction time in UTC; set it explicitly if the row is built after playback
    /// began.
    /// </summary>
    public DateTime PlayedAt { get; set; } = DateTime.UtcNow;
    public string? EndReason { get; set; } // natural, skip, error, adhan, requested

    /// <summary>
    /// Correlation id of the command that interrupted this play, when
    /// <see cref="EndReason"/> is "requested".
    /// </summary>
    public Guid? EndCommandId { get; set; }

    /// <summary>
    /// Nothing here keeps this in step with EndReason "skip"; a skipped play should set both.
    /// </summary>
    public bool Skipped { get; set; } = false;
    public Guid? PlaylistId { get; set; } // For manual playback

    /// <summary>
    /// Snapshot of the playlist name at log creation, so a proof-of-replacement
    /// entry still reads "Urdu Nasheeds" if the playlist is later renamed or
    /// deleted.
    /// </summary>
    public string? PlaylistName { get; set; }

    public bool Uploaded { get; set; } = false;
}
