namespace FenvaLin.Player.Core.Pairing;

/// <summary>
/// A pairing code to show, for the player the backend registered. <see cref="ExpiresAt"/> is
/// UTC on the device's own clock.
/// </summary>
public sealed record PairingInfo(Guid PlayerId, string Code, DateTime ExpiresAt);
