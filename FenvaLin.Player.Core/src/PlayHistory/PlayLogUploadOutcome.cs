namespace FenvaLin.Player.Core.PlayHistory;

/// <summary>How the server answered one batch, and so whether the service sends another.</summary>
public enum PlayLogUploadOutcome
{
    /// <summary>HTTP 200 - the server accepted and consumed the batch.</summary>
    Answered,

    /// <summary>HTTP 413 - oversized, retrying the same batch cannot help.</summary>
    BatchTooLarge,

    /// <summary>Transport failure or any other error - retry next interval.</summary>
    Unavailable
}
