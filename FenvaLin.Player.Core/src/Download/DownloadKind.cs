/*
 * Mirrors the two kinds of cached media, songs and announcements.
 */
namespace FenvaLin.Player.Core.Download;

/// <summary>What a queue entry fetches - logs only, the same transfer either way.</summary>
public enum DownloadKind
{
    Music,
    Announcement
}
