namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// What a zone is due at this wall-clock minute.
/// </summary>
public enum ZoneStop
{
    /// <summary>Nothing to do this minute.</summary>
    None,

    /// <summary>Music ends at this minute.</summary>
    Music,

    /// <summary>The zone itself ends.</summary>
    Zone
}
