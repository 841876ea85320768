namespace FenvaLin.Player.Core.Device;

/// <summary>
/// What a check-in answered: the server's name for the player, its pairing status, location and
/// subscription status. A reference type, so "no answer" is null.
/// </summary>
public sealed record CheckinResult(
    string? Name,
    string PairingStatus,
    Guid? LocationId,
    DateTime CheckedInAt,
    string? SubscriptionStatus);
