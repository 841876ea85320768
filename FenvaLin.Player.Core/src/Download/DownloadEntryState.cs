namespace FenvaLin.Player.Core.Download;

/// <summary>
/// What one entry of the download queue is right now, as the download modal shows it.
/// Only <see cref="Local"/> is safe to select; the other states are in flight or failed.
/// </summary>
public enum DownloadEntryState
{
    /// <summary>A usable file is cached locally - safe to select and play.</summary>
    Local,

    /// <summary>A transfer is running for this entry.</summary>
    Downloading,

    /// <summary>Queued or scheduled - nothing is transferring yet, but work is on its way.</summary>
    Waiting,

    /// <summary>The queue has given up on this entry - retrying is the operator's decision.</summary>
    Failed
}
