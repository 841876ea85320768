namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// The tooltip question behind "Not heard yet".
/// </summary>
public enum ScheduleHearKind
{
    /// <summary>The zone is on its turn for this playlist right now.</summary>
    InTurn,

    /// <summary>Heard playing as a switch into the same playlist.</summary>
    SamePlaylist,

    /// <summary>Scheduled before and not heard yet.</summary>
    NotHeard,

    /// <summary>No record to ask about: nothing scheduled, or playback never started.</summary>
    Never
}
