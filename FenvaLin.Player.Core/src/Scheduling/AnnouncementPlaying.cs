namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// One announcement that is playing.
/// </summary>
/// <param name="Name">The announcement's name.</param>
/// <param name="ZoneNames">The zones it is running in.</param>
/// <param name="TrackCount">How many of its tracks this screen has cached.</param>
public sealed record AnnouncementPlaying(string Name, IReadOnlyList<string> ZoneNames, int TrackCount);
