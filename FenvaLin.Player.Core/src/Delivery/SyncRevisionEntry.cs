namespace FenvaLin.Player.Core.Delivery;

/// <summary>
/// One revision of one kind for one scope (a zone, or the location for zone-free kinds), as the
/// cloud publishes it and as the device reports what it applied.
/// </summary>
public sealed record SyncRevisionEntry(string Kind, Guid ScopeId, long Revision);
