using FenvaLin.Player.Core.Audio;

namespace FenvaLin.Player.Core.Scheduling;

public sealed record ZonePlay(Guid PlaylistId, int Volume, ShuffleRule Shuffle);

public sealed record ZoneRound(ShuffleRule Shuffle, bool CutsTrack);

public sealed record ZoneActions
{
    public static readonly ZoneActions None = new();

    public ZoneStop Stop { get; init; }

    public ZoneLoop? Loop { get; init; }

    public bool Pause { get; init; }

    public bool Resume { get; init; }

    public int? SetVolume { get; init; }

    public ZoneRound? NewRound { get; init; }

    public ZonePlay? Play { get; init; }

    public ZonePlay? KeepTarget { get; init; }
}

public static class ZoneDecision
{
    public static ZoneActions Decide(ZoneSituation situation)
    {
        var sound = situation.Sound;

        // An inactive zone gets a full stop only if something is resident, streaming or
        // announcing.
        if (!situation.ZoneActive)
        {
            if (sound.Resident || sound.Stream is not null || sound.AnnouncementPlaying)
            {
                return new ZoneActions { Stop = ZoneStop.Zone };
            }

            return ZoneActions.None;
        }

        var target = situation.Target;

        // With no target only resident music stops; announcements continue.
        if (target is null)
        {
            if (sound.Resident)
            {
                return new ZoneActions { Stop = ZoneStop.Music };
            }

            return ZoneActions.None;
        }

        var play = new ZonePlay(target.PlaylistId, situation.Volume, target.Shuffle);

        // Lost output outranks the loop: only the held target is tracked.
        var actions = sound.NoOutput
            ? WithoutOutput(situation, sound, play, target)
            : target.Loop.Count > 0
                ? OnLoop(situation, sound, target, play)
                : WithOutput(situation, sound, target, play);

        // No loop is sent while paused with output; otherwise it is resent only when it differs
        // from the playing one.
        if (target.Loop.Count == 0 || situation.Paused && !sound.NoOutput)
        {
            return actions;
        }

        var loop = target.ZoneLoop;
        return sound.Loop is null || !sound.Loop.SameAs(loop)
            ? actions with { Loop = loop }
            : actions;
    }

    private static ZoneActions WithoutOutput(ZoneSituation situation, ZoneSound sound, ZonePlay play, ZoneTarget target)
    {
        var hold = sound.Hold;
        if (hold is null)
        {
            return ZoneActions.None;
        }

        // A held playlist inside the loop retargets only on a shuffle change for that entry;
        // otherwise on a different playlist or rule.
        var heldEntry = target.Loop.FirstOrDefault(t => t.PlaylistId == hold.PlaylistId);
        var keepTarget = heldEntry is null ? hold.PlaylistId != play.PlaylistId || RuleChanged(hold.Shuffle, play.Shuffle) : RuleChanged(hold.Shuffle, heldEntry.Shuffle);
        return new ZoneActions
        {
            Pause = situation.Paused && !hold.Paused,
            Resume = !situation.Paused && hold.Paused,
            KeepTarget = !situation.Paused && keepTarget ? play : null,
        };
    }

    private static ZoneActions OnLoop(ZoneSituation situation, ZoneSound sound, ZoneTarget target, ZonePlay play)
    {
        var stream = sound.Stream;

        if (situation.Paused)
        {
            return WithOutput(situation, sound, target, play);
        }

        var paused = stream?.IsPaused == true;
        // Restart with the target unless a stream is playing or paused within the target or the
        // kept loop.
        if (stream is null || !(sound.Playing | paused) || !Overlaps(stream, sound.Loop, target))
        {
            return new ZoneActions { Resume = paused, Play = play };
        }

        // The stream stays; a new round starts only if its loop entry asks for another rule.
        var streamEntry = target.Loop.FirstOrDefault(t => t.PlaylistId == stream.PlaylistId);

        return new ZoneActions
        {
            Resume = paused,
            SetVolume = stream.Volume != situation.Volume ? situation.Volume : null,
            NewRound = streamEntry is not null && RuleChanged(stream.Shuffle, streamEntry.Shuffle)
                ? new ZoneRound(streamEntry.Shuffle, streamEntry.RuleChangeCutsTrack)
                : null,
        };
    }

    private static bool Overlaps(ZoneStream stream, ZoneLoop? kept, ZoneTarget target)
        => stream.PlaylistId is { } id && target.Covering.Contains(id)
           || kept is not null && kept.Covering.Intersect(target.Covering).Any();

    /// <summary>
    /// An unknown current rule never counts as a change.
    /// </summary>
    private static bool RuleChanged(ShuffleRule? playing, ShuffleRule asked)
        => playing is { } value && value != asked;

    private static ZoneActions WithOutput(ZoneSituation situation, ZoneSound sound, ZoneTarget target, ZonePlay play)
    {
        var stream = sound.Stream;

        if (situation.Paused)
        {
            return new ZoneActions
            {
                Pause = stream is not null && !stream.IsPaused,
                SetVolume = stream is not null && stream.Volume != situation.Volume ? situation.Volume : null,
            };
        }

        var paused = stream?.IsPaused == true;
        // Already on the target: keep it, repeating Play only while a switch is pending.
        if (stream is not null && stream.PlaylistId == play.PlaylistId && (sound.Playing | paused))
        {
            return new ZoneActions
            {
                Resume = paused,
                SetVolume = stream.Volume != situation.Volume ? situation.Volume : null,
                NewRound = RuleChanged(stream.Shuffle, play.Shuffle) ? new ZoneRound(play.Shuffle, target.RuleChangeCutsTrack) : null,
                Play = stream.Switch is not null ? play : null,
            };
        }

        // A pending switch to this exact playlist and rule is under way; only the volume is
        // aligned.
        if (stream?.Switch is { } pending && pending.ToPlaylistId == play.PlaylistId && pending.Shuffle == play.Shuffle && sound.Playing && !paused)
        {
            return new ZoneActions
            {
                SetVolume = stream.Volume != situation.Volume ? situation.Volume : null,
            };
        }

        return new ZoneActions { Resume = paused, Play = play };
    }
}
