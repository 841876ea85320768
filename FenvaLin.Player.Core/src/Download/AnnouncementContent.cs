/*
 * Names and reconciles downloaded announcement audio files. Each track's file name is a GUID built
 * from its announcement ID and the identity of its remote URL. Two tracks of the same announcement
 * whose URLs resolve to the same identity therefore share one file. HoldsOwnFile checks that a
 * track's recorded file still matches that name. Bind attaches a new URL to a track and carries
 * over a prior download state only when the stored file already has the expected name.
 */
using System.Security.Cryptography;
using System.Text;
using FenvaLin.Player.Core.Data.Entities;
using DownloadStatus = FenvaLin.Player.Core.Data.Entities.DownloadStatus;

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// 광고 콘텐츠 저장 — 트랙 파일의 이름은 광고 ID와 원격 파일 식별자로 정해진다.
/// </summary>
public static class AnnouncementContent
{
    /// <summary>
    /// Buffer layout is the 16 bytes of the announcement GUID followed by the UTF-8 bytes of the
    /// URL's identity; the MD5 digest (16 bytes) becomes the GUID. A null identity hashes as an
    /// empty string, leaving the ID dependent on the announcement alone.
    /// </summary>
    public static Guid FileId(Guid announcementId, string url)
    {
        var identityBytes = Encoding.UTF8.GetBytes(RemoteFileIdentity.Of(url) ?? string.Empty);
        var buffer = new byte[16 + identityBytes.Length];
        announcementId.ToByteArray().CopyTo(buffer, 0);
        identityBytes.CopyTo(buffer, 16);
        return new Guid(MD5.HashData(buffer));
    }

    public static Guid FileId(CachedAnnouncementTrack track)
        => FileId(track.AnnouncementId, track.FileUrl);

    /// <summary>
    /// A track counts as holding its file only when marked Downloaded, has a path whose file name
    /// equals its FileId (case-insensitive), and DownloadedFile reports no target mismatch.
    /// </summary>
    public static bool HoldsOwnFile(CachedAnnouncementTrack track)
        => track.DownloadStatus == DownloadStatus.Downloaded
           && !string.IsNullOrEmpty(track.LocalPath)
           && string.Equals(Path.GetFileName(track.LocalPath), FileId(track.AnnouncementId, track.FileUrl).ToString(),
               StringComparison.OrdinalIgnoreCase)
           && !DownloadedFile.TargetDiffers(track);

    /// <summary>새 URL을 트랙에 연결하고, 같은 원격 파일을 가리키는 기존 상태가 있으면 이어받는다</summary>
    public static void Bind(CachedAnnouncementTrack target, string incomingUrl, IReadOnlyList<DownloadState> sources)
    {
        // Only sources whose URL identity matches the incoming URL's identity exactly (ordinal)
        // can be inherited from.
        var identity = RemoteFileIdentity.Of(incomingUrl);
        var matching = sources
            .Where(s => string.Equals(RemoteFileIdentity.Of(s.FileUrl), identity, StringComparison.Ordinal))
            .ToList();

        // Preference order: a source already holding the correctly named file, then one at the
        // same sort position, then any match.
        var source = matching.FirstOrDefault(s => s.HoldsOwnFile(target.AnnouncementId, incomingUrl))
                     ?? matching.FirstOrDefault(s => s.SortOrder == target.SortOrder)
                     ?? matching.FirstOrDefault();

        target.FileUrl = incomingUrl;
        if (source != null && source.HoldsOwnFile(target.AnnouncementId, incomingUrl))
        {
            target.DownloadStatus = DownloadStatus.Downloaded;
            target.DownloadError = source.Error;
            target.RetryCount = source.RetryCount;
            DownloadedFile.Adopt(target, source.LocalPath, source.LocalUrl, source.LocalSize);
            // Adopting can still leave the track inconsistent; in that case the source is dropped
            // and the reset path below runs.
            if (!DownloadedFile.TargetDiffers(target))
                return;
            source = null;
        }

        target.DownloadError = source?.Error;
        target.RetryCount = source?.RetryCount ?? 0;
        // A Downloaded status is never inherited without a verified file, so it falls back to
        // NotDownloaded; other statuses carry over.
        target.DownloadStatus = source?.Status is { } status && status != DownloadStatus.Downloaded
            ? status
            : DownloadStatus.NotDownloaded;
        DownloadedFile.Forget(target);
    }

    public sealed record DownloadState(
        int SortOrder,
        string FileUrl,
        DownloadStatus Status,
        string? Error,
        string? LocalPath,
        int RetryCount,
        string? LocalUrl = null,
        long? LocalSize = null)
    {
        public static DownloadState Of(CachedAnnouncementTrack t)
            => new(t.SortOrder, t.FileUrl, t.DownloadStatus, t.DownloadError, t.LocalPath, t.RetryCount,
                DownloadedFile.SourceOf(t), DownloadedFile.SizeOf(t));

        /// <summary>
        /// Same name check as the track-level HoldsOwnFile, but without the DownloadedFile target
        /// comparison.
        /// </summary>
        public bool HoldsOwnFile(Guid announcementId, string url)
            => Status == DownloadStatus.Downloaded
               && !string.IsNullOrEmpty(LocalPath)
               && string.Equals(Path.GetFileName(LocalPath), FileId(announcementId, url).ToString(),
                   StringComparison.OrdinalIgnoreCase);
    }
}
