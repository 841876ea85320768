namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// What the Library says is in a playlist key - kept apart from <see cref="PlaylistReadiness"/>,
/// which is what has been downloaded. The screen shows both, so it says "0 local · 2 pending",
/// not "2 ready".
/// </summary>
public sealed record PlaylistContent(int Tracks, int DurationSeconds, int Local, int Pending, int Failed)
{
    /// <summary>
    /// One shared all-zero value, so callers with no content to report need not build their own.
    /// </summary>
    public static readonly PlaylistContent Empty = new(0, 0, 0, 0, 0);
}
