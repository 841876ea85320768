namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// The outcome-journal stage vocabulary, shared by the producers
/// (DownloadService writes received/failed) and DeliveryReportService (which reconciles on
/// applied/failed). One set of meanings instead of literals that must agree by coincidence.
/// </summary>
public static class ReportStages
{
    /// <summary>The bytes arrived on the device - the player half of the three-stage receipt.</summary>
    public const string Received = "received";

    /// <summary>The revision is active - rides with approved/cleared on the reconcile path.</summary>
    public const string Applied = "applied";

    /// <summary>The player could not apply it.</summary>
    public const string Failed = "failed";
}
