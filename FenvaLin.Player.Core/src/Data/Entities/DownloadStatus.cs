namespace FenvaLin.Player.Core.Data.Entities;

/// <summary>Download lifecycle of a locally cached file.</summary>
public enum DownloadStatus
{
    /// <summary>No local copy; transfer not started.</summary>
    NotDownloaded,

    /// <summary>Transfer in progress.</summary>
    Downloading,

    /// <summary>A complete local copy exists.</summary>
    Downloaded,

    /// <summary>Failed; see DownloadError and RetryCount.</summary>
    Failed,

    /// <summary>404 - permanently missing on the server.</summary>
    NotFound
}
