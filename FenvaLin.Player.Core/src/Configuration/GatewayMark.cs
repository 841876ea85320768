namespace FenvaLin.Player.Core.Configuration;

/// <summary>The gateway in use, as the pairing screen names it.</summary>
public sealed record GatewayMark(string Host, GatewayAddressSource Source);
