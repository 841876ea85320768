using Microsoft.Extensions.Logging;
using FenvaLin.Player.Core.Data.Entities;
using FenvaLin.Player.Core.Services;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Writes an announcement's miss to the activity log. Logging never throws.
/// </summary>
public sealed class AnnouncementMissLog(
    DeviceEventLog log,
    PlaybackBlockState block,
    ILogger<AnnouncementMissLog> logger)
{
    /// <summary>
    /// One failure of one announcement.
    /// Silent while the whole player is blocked.
    /// </summary>
    public void Report(
        ActivityEventType reason,
        CachedAnnouncement announcement,
        Guid? zoneId = null,
        string? zoneName = null,
        DateTimeOffset? at = null)
    {
        // Any block reason other than None suppresses the entry, whatever kind of miss is
        // reported.
        if (block.Reason != PlaybackBlockReason.None)
            return;
        try
        {
            log.Append(reason, announcement.Name, zoneName, zoneId, 0, announcement.Id, at);
        }
        catch (Exception ex)
        {
            // Swallowed at debug level, so a failing log write never reaches the caller that
            // reported the miss.
            logger.LogDebug(ex, "Announcement miss could not be logged");
        }
    }
}
