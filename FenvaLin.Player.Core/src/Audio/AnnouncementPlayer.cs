using Microsoft.Extensions.Logging;
using Un4seen.Bass;
using Un4seen.Bass.AddOn.Mix;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Plays one announcement's files, one after another, on a sub-mixer of the zone's master mixer -
/// the same shape as the schedule player's, so the music and the announcement mix side by side.
/// One player per announcement: the engine makes it, attaches it, plays it and disposes it.
/// </summary>
internal sealed class AnnouncementPlayer : IDisposable
{
    private readonly Guid _zoneId;
    private readonly ILogger _logger;
    private readonly SYNCPROC _onClipEndProc;       // held so GC cannot collect the callback while BASS references it
    private readonly CancellationTokenSource _cancel = new();
    private readonly Lock _lock = new();

    private int _subMixer;                          // zero while detached and after Dispose
    private int _clip;                              // the file on the sub-mixer now, 0 between files
    private TaskCompletionSource? _clipEnded;       // completed by the clip's End sync
    private bool _disposed;

    public AnnouncementPlayer(Guid zoneId, ILogger logger)
    {
        _zoneId = zoneId;
        _logger = logger;
        _onClipEndProc = OnClipEndCallback;
    }

    /// <summary>
    /// Creates the 44100 Hz / 2-channel sub-mixer and adds it as a source on the zone's master mixer.
    /// False when it cannot be created or cannot attach. Null outputMatrix = no explicit mapping.
    /// </summary>
    public bool AttachToMaster(int masterMixer, int deviceIndex, float[,]? outputMatrix)
    {
        if (masterMixer == 0) return false;

        _subMixer = SchedulePlayer.CreateSubMixer(masterMixer, deviceIndex, outputMatrix, _logger, "Announcement", _zoneId);
        return _subMixer != 0;
    }

    /// <summary>Reapplies the zone's output mapping. Null leaves the current mapping as it is.</summary>
    public void UpdateMatrix(float[,]? matrix)
    {
        lock (_lock)
        {
            if (_subMixer != 0 && matrix is not null)
                BassMix.BASS_Mixer_ChannelSetMatrix(_subMixer, matrix);
        }
    }

    /// <summary>Sets the announcement's level in percent; zero mutes it.</summary>
    public void SetVolume(int volume)
    {
        lock (_lock)
        {
            if (_subMixer != 0)
                Bass.BASS_ChannelSetAttribute(_subMixer, BASSAttribute.BASS_ATTRIB_VOL, volume / 100f);
        }
    }

    /// <summary>Cuts the announcement short - its output went away. PlayAsync returns what was heard.</summary>
    public void Cancel() => _cancel.Cancel();

    /// <summary>
    /// Plays the files in order at <paramref name="volume"/>%. A file that is missing or cannot be
    /// decoded is skipped. Returns when the last file has been mixed out: the start, the seconds
    /// heard and the full length of the files that could be opened. Null when none could, or when
    /// <paramref name="ct"/> stopped it.
    /// </summary>
    public async Task<AnnouncementPlayResult?> PlayAsync(IReadOnlyList<string> trackPaths, int volume, CancellationToken ct)
    {
        // Every file is opened first, so the full length is known before anything is heard.
        var clips = new List<(int Stream, double Seconds, string Path)>();
        foreach (var path in trackPaths)
        {
            if (!File.Exists(path))
            {
                _logger.LogWarning("[Announcement] Zone {Zone}: File missing: {File}", Short(_zoneId), Path.GetFileName(path));
                continue;
            }

            // A mixer source must be a decoding stream. Float samples match the float mixing chain.
            var stream = Bass.BASS_StreamCreateFile(path, 0, 0, BASSFlag.BASS_STREAM_DECODE | BASSFlag.BASS_SAMPLE_FLOAT);
            if (stream == 0)
            {
                _logger.LogWarning("[Announcement] Zone {Zone}: Cannot decode '{File}': {Error}", Short(_zoneId), Path.GetFileName(path), Bass.BASS_ErrorGetCode());
                continue;
            }
            clips.Add((stream, Bass.BASS_ChannelBytes2Seconds(stream, Bass.BASS_ChannelGetLength(stream)), path));
        }

        if (clips.Count == 0)
        {
            _logger.LogWarning("[Announcement] Zone {Zone}: None of {Count} file(s) could be played", Short(_zoneId), trackPaths.Count);
            return null;
        }

        using var stop = CancellationTokenSource.CreateLinkedTokenSource(ct, _cancel.Token);
        var duration = clips.Sum(c => c.Seconds);
        var played = 0.0;
        DateTimeOffset? startedAt = null;
        SetVolume(volume);

        for (var i = 0; i < clips.Count; i++)
        {
            var (stream, seconds, path) = clips[i];
            if (stop.IsCancellationRequested || !StartClip(stream, path))
            {
                Bass.BASS_StreamFree(stream);
                continue;
            }

            startedAt ??= DateTimeOffset.UtcNow;
            _logger.LogInformation("[Announcement] Zone {Zone}: ▶ {File} [{Index}/{Total}]", Short(_zoneId), Path.GetFileName(path), i + 1, clips.Count);

            try
            {
                await _clipEnded!.Task.WaitAsync(stop.Token);
                played += seconds;
            }
            catch (OperationCanceledException)
            {
                // A clip cut short counts what the mixer took of it.
                played += HeardOf(stream);
            }
            ReleaseClip(stream);
        }

        if (ct.IsCancellationRequested)
        {
            _logger.LogInformation("[Announcement] Zone {Zone}: Stopped", Short(_zoneId));
            return null;
        }
        if (startedAt is not { } started) return null;

        if (_cancel.IsCancellationRequested)
            _logger.LogInformation("[Announcement] Zone {Zone}: Cut short after {Played:0.#}s of {Duration:0.#}s", Short(_zoneId), played, duration);
        else
            _logger.LogInformation("[Announcement] Zone {Zone}: Complete ({Duration:0.#}s)", Short(_zoneId), duration);

        return new AnnouncementPlayResult(started, (int)Math.Round(played), (int)Math.Round(duration));
    }

    /// <summary>Puts a clip on the sub-mixer with its End sync; false when the player is gone or the mixer refuses it.</summary>
    private bool StartClip(int stream, string path)
    {
        lock (_lock)
        {
            if (_disposed || _subMixer == 0) return false;

            _clipEnded = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!BassMix.BASS_Mixer_StreamAddChannel(_subMixer, stream, BASSFlag.BASS_DEFAULT))
            {
                _logger.LogWarning("[Announcement] Zone {Zone}: Failed to add '{File}' to the mixer: {Error}", Short(_zoneId), Path.GetFileName(path), Bass.BASS_ErrorGetCode());
                return false;
            }

            // MIXTIME: the next file goes on as soon as the mixer has read this one out.
            BassMix.BASS_Mixer_ChannelSetSync(stream, BASSSync.BASS_SYNC_MIXTIME | BASSSync.BASS_SYNC_END, 0, _onClipEndProc, IntPtr.Zero);
            _clip = stream;
            return true;
        }
    }

    /// <summary>Seconds of the clip the mixer has taken so far; 0 when it cannot tell.</summary>
    private static double HeardOf(int stream)
    {
        var pos = BassMix.BASS_Mixer_ChannelGetPosition(stream);
        return pos < 0 ? 0 : Bass.BASS_ChannelBytes2Seconds(stream, pos);
    }

    /// <summary>Takes a clip off the sub-mixer and frees it, unless Dispose already has.</summary>
    private void ReleaseClip(int stream)
    {
        lock (_lock)
        {
            if (_clip != stream) return;
            _clip = 0;
        }

        BassMix.BASS_Mixer_ChannelRemove(stream);
        Bass.BASS_StreamFree(stream);
    }

    private void OnClipEndCallback(int handle, int channel, int data, IntPtr user)
    {
        // The mixer thread only signals; the next clip is started by PlayAsync.
        lock (_lock)
        {
            if (channel == _clip) _clipEnded?.TrySetResult();
        }
    }

    /// <summary>Stops the announcement and frees its streams and sub-mixer.</summary>
    public void Dispose()
    {
        int clip, mixer;
        lock (_lock)
        {
            if (_disposed) return;
            _disposed = true;
            clip = _clip;
            mixer = _subMixer;
            _clip = 0;
            _subMixer = 0;
        }

        Cancel();
        if (clip != 0)
        {
            BassMix.BASS_Mixer_ChannelRemove(clip);
            Bass.BASS_StreamFree(clip);
        }
        // The sub-mixer leaves the master mixer before it is freed.
        if (mixer != 0)
        {
            BassMix.BASS_Mixer_ChannelRemove(mixer);
            Bass.BASS_StreamFree(mixer);
        }
    }

    private static string Short(Guid id) => id.ToString()[..8];
}
