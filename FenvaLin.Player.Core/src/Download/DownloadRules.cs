using FenvaLin.Player.Core.Data.Entities;

namespace FenvaLin.Player.Core.Download;

/// <summary>
/// How an entry sits with the downloads. The only place that reads the
/// rendered error strings back as data: retries after a fault depend on it.
/// </summary>
public static class DownloadRules
{
    /// <summary>
    /// IsTransient matches these texts by prefix; changing one changes how its failures are
    /// retried.
    /// </summary>
    public const string SizeMismatchError   = "Size mismatch";
    public const string CancelledError      = "Cancelled";
    public const string StalledError        = "Stalled";
    public const string ConnectionLostError = "Connection lost";
    /// <summary>
    /// Rendered as this prefix plus the status code; "HTTP 5" covers every 5xx.
    /// </summary>
    public const string ServerErrorPrefix   = "HTTP ";
    public const string HtmlResponseError   = "Received HTML instead of audio";

    /// True when the error reads as temporary, a retry can help.
    public static bool IsTransient(string? error)
    {
        // Ordinal prefix match, so text may follow, as in "Stalled after 30 s"; a null error is
        // not transient.
        bool Is(string prefix) => error?.StartsWith(prefix, StringComparison.Ordinal) == true;
        return Is(StalledError) || Is(ConnectionLostError) || Is(HtmlResponseError) ||
               Is("HTTP 5") || Is("HTTP 429");
    }

    /// The retry count of an entry after it failed with the given error: a
    /// temporary failure accumulates only up to a level where the entry still
    /// returns to the queue on its own, anything else counts on until the
    /// give-up. Never below the count the entry already has.
    public static int NextRetryCount(
        int current, string? error, int retriesBeforeRequeue, int maxRetries)
    {
        // Non-transient errors, null included, count up without a cap until the give-up.
        if (!IsTransient(error)) return current + 1;
        // With retriesBeforeRequeue 3 and maxRetries 5 the cap is 3: count 1 goes to 2, 3 stays 3,
        // and 4 stays 4. The cap never reaches maxRetries, so a temporary fault alone never
        // exhausts an entry.
        return Math.Max(current, Math.Min(current + 1, Math.Min(retriesBeforeRequeue, maxRetries - 1)));
    }

    /// How an entry sits with the downloads: a finished one plays locally;
    /// an unfinished one is still fetched from its source while the tries
    /// last and waits there for the CMS afterwards; only without sources or
    /// past the tries it is out of reach.
    public static DownloadDisposition Classify(
        DownloadStatus status, string? localPath, string? fileUrl, int retryCount, int maxRetries)
    {
        // A Downloaded record whose file is gone falls through and goes back to the queue.
        if (status == DownloadStatus.Downloaded && !string.IsNullOrEmpty(localPath) && File.Exists(localPath))
            return DownloadDisposition.Local;
        // Parsed as (NotDownloaded or Failed) and count at the limit; Downloading or Downloaded never
        // counts as exhausted.
        if (status is DownloadStatus.NotDownloaded or DownloadStatus.Failed && retryCount >= maxRetries)
            return DownloadDisposition.Exhausted;
        return string.IsNullOrEmpty(fileUrl) ? DownloadDisposition.NoSource : DownloadDisposition.Queue;
    }

    /// How an entry presents itself from the two pieces that describe it: the
    /// classification and the state machine.
    public static DownloadEntryState EntryState(
        DownloadDisposition disposition, DownloadStatus status)
        => disposition switch
        {
            DownloadDisposition.Local => DownloadEntryState.Local,
            DownloadDisposition.Queue => status == DownloadStatus.Downloading
                ? DownloadEntryState.Downloading
                : DownloadEntryState.Waiting,
            _ => DownloadEntryState.Failed,
        };
}
