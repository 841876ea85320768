namespace FenvaLin.Player.Core.Delivery;

/// <summary>How the server answered one batch of the latest-delivery report.</summary>
public enum DeliveryReportOutcome
{
    /// <summary>HTTP 200 - the server accepted and reconciled the batch.</summary>
    Answered,

    /// <summary>HTTP 413 - oversized, retrying the same (or a larger) batch cannot help.</summary>
    BatchTooLarge,

    /// <summary>Transport failure or any other error - transient, keep the payload and retry.</summary>
    Unavailable
}
