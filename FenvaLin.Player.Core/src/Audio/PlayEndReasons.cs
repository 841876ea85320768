namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The reasons a track play can END at the player.
///
/// A track end is one signal (<see cref="IAudioEngine.TrackEnded"/>, carrying the finished
/// track). Why it ended - finished, skipped, replaced by a new list, cut down by the player -
/// travels on a short-lived <see cref="TrackEndIntents"/> expectation instead: the ending is
/// caused by a player decision, so the decision knows its own reason.
/// </summary>
public static class PlayEndReasons
{
    /// <summary>
    /// The engine advanced on its own - the end of a program list, or the list is gone.
    /// </summary>
    public const string Sequence = "sequence";

    /// <summary>Next track, by the operator or the remote-control API.</summary>
    public const string Next = "next";

    /// <summary>Previous track.</summary>
    public const string Previous = "previous";

    /// <summary>A display-panel skip button.</summary>
    public const string PanelSkip = "panel_skip";

    /// <summary>An explicit start of another list.</summary>
    public const string PlaylistSwitch = "playlist_switch";

    /// <summary>The player stopped the music (shut, standby, ...).</summary>
    public const string Stopped = "stopped";

    /// <summary>Whether the reason is a deliberate change of track.</summary>
    public static bool IsSkip(string reason) => reason == Next || reason == Previous || reason == PanelSkip;
}
