namespace FenvaLin.Player.Core.Audio;

/// <summary>How a zone's track-change (skip/previous) came out.</summary>
public enum TrackChangeOutcome
{
    /// <summary>Another track started.</summary>
    Changed,
    /// <summary>The replacement was the same track, restarted from zero.</summary>
    Restarted,
    /// <summary>The zone has no music on it.</summary>
    NoMusic,
    /// <summary>The zone was busy with another change.</summary>
    Busy,
    /// <summary>The change failed.</summary>
    Failed,
    /// <summary>Playback is blocked.</summary>
    Blocked,
    /// <summary>The zone's current playlist has no playable track.</summary>
    PlaylistUnplayable,
    /// <summary>The zone is playing an announcement sequence.</summary>
    AnnouncementPlaying,
    /// <summary>Next/previous control is disabled.</summary>
    ControlDisabled,
}

/// <summary>Forward (the next track / skip) or backward (the previous track).</summary>
public enum TrackStep { Next, Previous }
