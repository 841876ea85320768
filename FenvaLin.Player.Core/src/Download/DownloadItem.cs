namespace FenvaLin.Player.Core.Download;

public class DownloadItem
{
    public Guid    Id        { get; set; }
    public Guid    ParentId  { get; set; }
    public string  RemoteUrl { get; set; } = string.Empty;
    public string  LocalPath { get; set; } = string.Empty;

    public DownloadPriority Priority { get; set; } = DownloadPriority.Normal;

    // Expected size in bytes, 0 = unknown.
    public long ExpectedSize { get; set; }

    public int    RetryCount { get; set; }
    public string? LastError  { get; set; }

    /// Scheduled start for the entry; null when the entry has no start time.
    /// Fetch order tiebreaker below a manual priority change.
    public DateTime? ScheduleStart { get; set; }

    /// Position in the playback order within a collection.
    public int SortOrder { get; set; }

    /// The announcement the file belongs to. Null for the media itself.
    public Guid? AnnouncementId { get; set; }

    /// The file is already on disk and this downloads a new one beside it.
    public bool ReplacesFile { get; set; }

    /// Which of two waiting downloads comes first. Priority is the hard
    /// boundary; schedule start is the tiebreaker below a manual priority
    /// change; the order within the collection and the accumulated retries
    /// settle the rest.
    public static int CompareFetchOrder(DownloadItem a, DownloadItem b)
    {
        // Ascending by the enum's underlying value; this boundary outranks everything below.
        var byPriority = a.Priority.CompareTo(b.Priority);
        if (byPriority != 0) return byPriority;

        // Entries without a start time sort after every scheduled one and tie among themselves.
        var byStart = (a.ScheduleStart ?? DateTime.MaxValue).CompareTo(b.ScheduleStart ?? DateTime.MaxValue);
        if (byStart != 0) return byStart;

        var bySort = a.SortOrder.CompareTo(b.SortOrder);
        // With everything else equal, fewer accumulated retries go first.
        return bySort != 0 ? bySort : a.RetryCount.CompareTo(b.RetryCount);
    }
}
