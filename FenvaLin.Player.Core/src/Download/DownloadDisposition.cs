namespace FenvaLin.Player.Core.Download;

/// <summary>
/// How to resolve a media reference: from the cached file, by queueing a real download,
/// or not at all.
/// </summary>
public enum DownloadDisposition
{
    /// <summary>A usable, verified file is cached - play it.</summary>
    Local,

    /// <summary>Gave up after retrying; stop asking for this file.</summary>
    Exhausted,

    /// <summary>No usable source URL for this file.</summary>
    NoSource,

    /// <summary>Missing, interrupted, corrupt, or stale - download it now, then play it.</summary>
    Queue
}
