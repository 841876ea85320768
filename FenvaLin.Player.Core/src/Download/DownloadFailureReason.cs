/*
 * Causes that a failed queue entry is labelled with, so the retry prompt can say why.
 */
namespace FenvaLin.Player.Core.Download;

/// <summary>
/// Why a queue entry failed, as the modal's retry prompt explains it.
/// </summary>
public enum DownloadFailureReason
{
    /// <summary>
    /// No failure recorded.
    /// </summary>
    None,

    /// <summary>404 - gone for good, not a connectivity problem.</summary>
    NotFound,

    SizeMismatch,
    NoSource,
    Stalled,
    ConnectionLost,
    ServerError,
    Other
}
