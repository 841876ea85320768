using FenvaLin.Player.Core.Audio;
using Microsoft.Extensions.Logging;

namespace FenvaLin.Player.Core.Scheduling;

/// <summary>
/// Applies one zone's <see cref="ZoneActions"/> through the audio engine. It only runs actions
/// marked as changes: the engine port is not idempotent (<c>PlayPlaylistAsync</c> would reload a
/// still-valid tail), so repeating an unchanged action each pass would cut the music.
/// </summary>
public sealed class ZoneActionApplier
{
    private readonly IAudioEngine _audio;
    private readonly ILogger _logger;

    /// <summary>
    /// Creates a new applier sending commands through the zone output port.
    /// </summary>
    /// <param name="audio">The zone output port the commands are sent through.</param>
    /// <param name="logger">Who logs what each action did.</param>
    public ZoneActionApplier(IAudioEngine audio, ILogger logger)
    {
        _audio = audio;
        _logger = logger;
    }

    /// <summary>
    /// Runs one zone's action set, each part only where a change was marked.
    /// </summary>
    /// <param name="zoneId">The one zone the actions are sent to.</param>
    /// <param name="actions">The action set — which parts to run.</param>
    /// <param name="sound">The zone on the sound card — tells whether a play restarts the same playlist.</param>
    /// <param name="ct">Who stops the wait for an answered command.</param>
    public async Task ApplyAsync(Guid zoneId, ZoneActions actions, ZoneSound sound, CancellationToken ct = default)
    {
        // Guid.ToString() gives the 36-character dashed form, so the first 8 characters always
        // exist and make a short log label.
        var label = zoneId.ToString()[..8];

        // A zone stop ends the pass: no loop, volume or play runs after it, so nothing restarts
        // the zone that was just stopped.
        if (actions.Stop == ZoneStop.Zone)
        {
            _logger.LogInformation("Zone {Zone}: inactive - stopping the zone", label);
            await _audio.StopZoneAsync(zoneId, ct);
            return;
        }

        // The music stop also returns early, so a play marked in the same set is never sent behind
        // it.
        if (actions.Stop == ZoneStop.Music)
        {
            _logger.LogInformation("Zone {Zone}: no active block - stopping playback", label);
            await _audio.StopMusicAsync(zoneId, ct);
            return;
        }

        // The loop is sent before any play below, so a play in this same pass finds the new loop
        // already set.
        if (actions.Loop is { } loop)
        {
            await _audio.SetLoopAsync(zoneId, loop, ct);
        }

        // Pause and resume are independent flags. When both are set, the pause goes out first and
        // the resume last.
        if (actions.Pause)
        {
            _logger.LogInformation("Zone {Zone}: paused (zone state)", label);
            await _audio.PauseZoneAsync(zoneId, ct);
        }

        if (actions.Resume)
        {
            _logger.LogInformation("Zone {Zone}: resumed (zone state)", label);
            await _audio.ResumeZoneAsync(zoneId, ct);
        }

        if (actions.SetVolume is { } volume)
        {
            await _audio.SetVolumeAsync(zoneId, volume, ct);
        }

        // A rule changed under a playing block: a new round with the new shuffle rule.
        if (actions.NewRound is { } round)
        {
            _logger.LogInformation(
                "Zone {Zone}: shuffle rule changed - new round (shuffle={Shuffle}, {Mode})",
                label, round.Shuffle, round.CutsTrack ? "cut the playing track" : "the playing track first");
            await _audio.StartNewRoundAsync(zoneId, round.Shuffle, round.CutsTrack, ct);
        }

        // This sends a play even though the zone delivers no output, so the planned playlist is
        // already loaded when output returns.
        if (actions.KeepTarget is { } keep)
        {
            _logger.LogInformation("Zone {Zone}: no output - keeping playlist {Playlist} for the return", label, keep.PlaylistId.ToString()[..8]);
            await _audio.PlayPlaylistAsync(zoneId, keep.PlaylistId, keep.Volume, keep.Shuffle, ct);
        }

        if (actions.Play is { } play)
        {
            // Same playlist as already plays: a restart of the same playlist is noise — logged at
            // debug. A different playlist is a content change — logged at information.
            var restart = sound.Stream?.PlaylistId == play.PlaylistId;
            _logger.Log(
                restart ? LogLevel.Debug : LogLevel.Information,
                "Zone {Zone}: requesting playlist {Playlist} (vol={Vol}, shuffle={Shuffle})",
                label, play.PlaylistId.ToString()[..8], play.Volume, play.Shuffle);
            await _audio.PlayPlaylistAsync(zoneId, play.PlaylistId, play.Volume, play.Shuffle, ct);
        }
    }
}
