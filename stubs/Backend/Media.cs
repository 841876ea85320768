// Stand-in for the FenvaLin cloud backend (REST + MQTT broker), which can't be had here: the audio and update files it serves.
namespace FenvaLin.Backend.Stub;

/// <summary>Writes each track and announcement as a real WAV tone, and each release as a small file, under WorkDir/media.</summary>
public sealed class Media(string workDir)
{
    private const int SampleRate = 8000;

    public string Root { get; } = Path.Combine(workDir, "media");

    public static string TrackPath(Guid trackId) => $"tracks/{trackId}.wav";
    public static string AnnouncementPath(Guid announcementId, int sortOrder) => $"announcements/{announcementId}/{sortOrder}.wav";
    public static string ReleasePath(ReleaseData r) => $"releases/{r.Variant}/{r.Version}/fenvalin-player-{r.Version}-{r.Variant}.bin";

    /// <summary>Writes whatever file of the data is missing or of another length than its duration asks.</summary>
    public void Ensure(BackendData data)
    {
        foreach (var t in data.Playlists.SelectMany(p => p.Tracks))
            Tone(TrackPath(t.Id), t.DurationSeconds, 220 + (int)((uint)t.Id.GetHashCode() % 440));
        foreach (var a in data.Announcements)
            for (var i = 0; i < a.Tracks.Count; i++)
                Tone(AnnouncementPath(a.Id, i), a.Tracks[i].DurationSeconds, 880);
        foreach (var r in data.Releases)
        {
            var path = Full(ReleasePath(r));
            if (File.Exists(path)) continue;
            Directory.CreateDirectory(Path.GetDirectoryName(path)!);
            File.WriteAllText(path, $"FenvaLin Player {r.Version} ({r.Variant}, {r.Channel}): stand-in package served by the backend stand-in.\n");
        }
    }

    public string Full(string relative) => Path.GetFullPath(Path.Combine(Root, relative));

    public long SizeOf(string relative) => new FileInfo(Full(relative)) is { Exists: true } f ? f.Length : 0;

    /// <summary>8 kHz mono 8-bit PCM sine of the given length, with a short fade at both ends.</summary>
    private void Tone(string relative, int seconds, int hz)
    {
        var path = Full(relative);
        var samples = SampleRate * Math.Max(1, seconds);
        if (File.Exists(path) && new FileInfo(path).Length == 44 + samples) return;
        Directory.CreateDirectory(Path.GetDirectoryName(path)!);
        using var w = new BinaryWriter(File.Create(path));
        w.Write("RIFF"u8); w.Write(36 + samples); w.Write("WAVE"u8);
        w.Write("fmt "u8); w.Write(16); w.Write((short)1); w.Write((short)1);
        w.Write(SampleRate); w.Write(SampleRate); w.Write((short)1); w.Write((short)8);
        w.Write("data"u8); w.Write(samples);
        var fade = SampleRate / 20;
        for (var i = 0; i < samples; i++)
        {
            var gain = Math.Min(1.0, Math.Min(i, samples - 1 - i) / (double)fade);
            w.Write((byte)(128 + 60 * gain * Math.Sin(2 * Math.PI * hz * i / SampleRate)));
        }
    }
}
