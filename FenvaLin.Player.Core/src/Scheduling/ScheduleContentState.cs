namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// How playable a zone's scheduled set of songs is right now.
/// </summary>
public enum ScheduleContentState
{
    /// <summary>Nothing scheduled.</summary>
    None,

    /// <summary>Everything scheduled is downloaded.</summary>
    Ok,

    /// <summary>Scheduled content is downloading.</summary>
    Busy,

    /// <summary>Something scheduled fails and is not downloading.</summary>
    Bad,

    /// <summary>
    /// Nothing usable and nothing coming.
    /// </summary>
    Waiting
}
