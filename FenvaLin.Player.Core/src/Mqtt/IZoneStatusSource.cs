/*
 * A read-only bridge from the host's player to the PlayerStatusMessage that the broker session
 * publishes. The host answers per player and zone, and ZoneStatusStates holds the shared
 * play-state values.
 */
namespace FenvaLin.Player.Core.Mqtt;

/// <summary>
/// The zone's own play state, as the host implements it. Reads only. Null
/// until the host has anything to say.
/// </summary>
public interface IZoneStatusSource
{
    PlayerStatusMessage? Read(Guid playerId, Guid zoneId);
}

/// <summary>The play-state values the host's status source and surfaces share.</summary>
public static class ZoneStatusStates
{
    /// <summary>
    /// Lower-case, hyphenated strings; compare against these constants rather than retyping the
    /// literals.
    /// </summary>
    public const string Playing = "playing";
    public const string Paused = "paused";
    public const string Stopped = "stopped";

    /// <summary>Nothing to play and nothing queued - a healthy empty zone, not an error.</summary>
    public const string Idle = "idle";

    /// <summary>Nothing downloaded left to play.</summary>
    public const string NoOutput = "no-output";

    /// <summary>The zone's tracks cannot be played.</summary>
    public const string TracksUnplayable = "tracks-unplayable";
}
