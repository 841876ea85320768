using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using FenvaLin.Player.Core.Mqtt;

namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// One row the head refused.
/// </summary>
public sealed record DeliveryReportRejection(string Type, int Index, string Code);

/// <summary>The head's answer to one delivery report.</summary>
public sealed record DeliveryReportResult(
    DeliveryReportOutcome Outcome,
    IReadOnlyList<DeliveryReportRejection> Rejected)
{
    /// <summary>
    /// Failed carries an empty rejection list, never null, so callers can enumerate Rejected
    /// without a check.
    /// </summary>
    public static DeliveryReportResult Failed(DeliveryReportOutcome outcome) =>
        new(outcome, Array.Empty<DeliveryReportRejection>());
}
