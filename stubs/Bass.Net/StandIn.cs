// Stand-in for Bass.Net (the audio device library): the simulated devices, streams, mixers and syncs behind it, since neither the wrapper nor its native library is here.
using System.Diagnostics;
using System.Globalization;
using System.Text;
using Un4seen.Bass.AddOn.Fx;

namespace Un4seen.Bass;

/// <summary>
/// A read-only look at the stand-in's state, so a run or a test can see what "plays".
/// </summary>
public static class BassStandIn
{
    /// <summary>Every live channel (streams and mixers), oldest first, with positions as of now.</summary>
    public static IReadOnlyList<BassStandInChannel> Channels() => StandIn.Snapshot();

    /// <summary>The simulated output devices, index 0 being "No sound".</summary>
    public static IReadOnlyList<BassStandInDevice> Devices() => StandIn.DeviceSnapshot();

    /// <summary>Pulls a device out (<c>false</c>) or puts it back (<c>true</c>), as a USB output or HDMI screen comes and goes.</summary>
    public static void SetPlugged(int device, bool plugged) => StandIn.SetPlugged(device, plugged);
}

/// <param name="Kind">"stream" or "mixer".</param>
/// <param name="Mixer">The mixer the channel is plugged into, 0 when none.</param>
/// <param name="State">"playing", "paused", "paused-device" (its device is pulled out), "stopped", "stalled", "ended", or "idle" (a decoding channel nothing pulls).</param>
/// <param name="LengthSec">-1 for a mixer, which has no length.</param>
/// <param name="HeardVolume">The volume times that of every mixer above it.</param>
public sealed record BassStandInChannel(
    int Handle, string Kind, bool Decode, int Device, int Mixer, string? File, string State,
    double PositionSec, double LengthSec, float Volume, float HeardVolume, float[,]? Matrix, IReadOnlyList<string> Effects);

public sealed record BassStandInDevice(int Index, string Name, string Driver, bool IsDefault, bool Initialized, int Speakers, int Freq);

internal static class StandIn
{
    private sealed class Device(string name, string driver, bool isDefault, int speakers, int freq)
    {
        public readonly string Name = name, Driver = driver;
        public readonly bool IsDefault = isDefault;
        public readonly int Speakers = speakers, Freq = freq;
        public bool Initialized, Plugged = true;
    }

    private sealed class Slide
    {
        public float From, To;
        public long Start;
        public double Ms;

        public float Value(long now)
        {
            if (Ms <= 0) return To;
            var done = (now - Start) * 1000.0 / Stopwatch.Frequency / Ms;
            return done >= 1 ? To : From + (To - From) * (float)done;
        }
    }

    private sealed record Sync(int Handle, bool End, long Param, SYNCPROC Proc, IntPtr User, bool MixerSync);

    private sealed class Fx(int handle, BASSFXType type, int priority)
    {
        public readonly int Handle = handle, Priority = priority;
        public readonly BASSFXType Type = type;
        public string Parameters = "";
    }

    private sealed class Channel
    {
        public int Handle, Device, Freq, Chans, SampleBytes;
        public bool IsMixer, Decode, Ended, Started;
        public BASSFlag Flags, MixFlags;
        public string? File;
        public long Length = -1;                   // bytes; -1 for a mixer
        public double Pos;                         // seconds
        public BASSActive State = BASSActive.BASS_ACTIVE_STOPPED;
        public Channel? Mixer;
        public float[,]? Matrix;
        public readonly List<Channel> Sources = [];
        public readonly Dictionary<BASSAttribute, Slide> Attributes = [];
        public readonly List<Sync> Syncs = [];
        public readonly List<Fx> Effects = [];

        public int Block => Chans * SampleBytes;
        public double BytesPerSec => (double)Freq * Block;
        public double LengthSec => Length < 0 ? -1 : Length / BytesPerSec;

        public long Bytes(double sec)
        {
            var bytes = (long)Math.Floor(sec * BytesPerSec + 1e-6) / Block * Block;
            return Length >= 0 ? Math.Min(bytes, Length) : bytes;
        }

        public float Volume(long now) => Attributes.TryGetValue(BASSAttribute.BASS_ATTRIB_VOL, out var s) ? s.Value(now) : 1f;

        // A mixer without NONSTOP stalls while none of its sources has data left.
        public bool Stalled => IsMixer && (Flags & BASSFlag.BASS_MIXER_NONSTOP) == 0 && !Sources.Any(s => s.IsMixer || !s.Ended);
    }

    // Decoded-ahead audio of an output channel, which BASS_POS_DECODE counts and BASS_POS_BYTES not yet.
    private const double BufferSec = 0.5;
    // Byte rate assumed for a file that is not a WAV (a 128 kbit/s stream).
    private const double FixedFileByteRate = 16000;
    private static readonly TimeSpan LogEvery = TimeSpan.FromSeconds(5);

    private static readonly object Gate = new();
    /// <summary>
    /// These three simulated outputs are a fixed list, unlike the library, which lists the
    /// machine's own output devices.
    /// </summary>
    private static readonly Device[] Devices =
    [
        new("No sound", "", false, 2, 44100),
        new("Speakers (stand-in)", "standin-speakers", true, 2, 44100),
        new("Line Out 7.1 (stand-in)", "standin-lineout", false, 8, 48000),
    ];
    private static readonly Dictionary<int, Channel> Channels = [];
    private static readonly Dictionary<int, Channel> FxOwners = [];
    private static readonly Dictionary<BASSConfig, int> Config = [];
    private static readonly List<(Sync Sync, int Channel)> Due = [];
    private static int _lastHandle = 0x10000;
    private static int _lastInit = -1;
    /// <summary>
    /// Positions follow the Stopwatch clock, not audio actually played, and they move only when
    /// Advance runs, either on an API call or on the background thread's 20 ms tick.
    /// </summary>
    private static long _lastAdvance = Stopwatch.GetTimestamp();
    private static long _lastLog;

    [ThreadStatic] private static BASSError t_error;
    [ThreadStatic] private static int t_device;
    [ThreadStatic] private static bool t_deviceSet;

    static StandIn()
    {
        new Thread(Run) { IsBackground = true, Name = "Bass stand-in mixer" }.Start();
    }

    internal static BASSError Error => t_error;

    private static bool Fail(BASSError error) { t_error = error; return false; }
    private static T Fail<T>(BASSError error, T value) { t_error = error; return value; }
    private static bool Ok() { t_error = BASSError.BASS_OK; return true; }
    private static T Ok<T>(T value) { t_error = BASSError.BASS_OK; return value; }

    // The device this thread works on: the one it selected, else the last one initialised.
    private static int Current => t_deviceSet ? t_device : _lastInit;
    private static bool CurrentReady => Current >= 0 && Devices[Current].Initialized;

    // ── devices ──────────────────────────────────────────────────────────

    internal static int DeviceCount() { lock (Gate) return Ok(Devices.Length); }

    internal static BASS_DEVICEINFO? GetDeviceInfo(int index)
    {
        lock (Gate)
        {
            if (index < 0 || index >= Devices.Length) return Fail<BASS_DEVICEINFO?>(BASSError.BASS_ERROR_DEVICE, null);
            var d = Devices[index];
            var status = (d.Plugged ? BASSDeviceInfo.BASS_DEVICE_ENABLED : 0)
                | (d.IsDefault ? BASSDeviceInfo.BASS_DEVICE_DEFAULT : 0)
                | (d.Initialized ? BASSDeviceInfo.BASS_DEVICE_INIT : 0);
            return Ok<BASS_DEVICEINFO?>(new BASS_DEVICEINFO { name = d.Name, driver = d.Driver, status = status });
        }
    }

    internal static BASS_INFO? GetInfo()
    {
        lock (Gate)
        {
            if (!CurrentReady) return Fail<BASS_INFO?>(BASSError.BASS_ERROR_INIT, null);
            var d = Devices[Current];
            return Ok<BASS_INFO?>(new BASS_INFO { speakers = d.Speakers, freq = d.Freq });
        }
    }

    internal static bool Init(int device, int freq)
    {
        lock (Gate)
        {
            if (device == -1) device = Array.FindIndex(Devices, d => d.IsDefault);
            if (device < 0 || device >= Devices.Length || !Devices[device].Plugged) return Fail(BASSError.BASS_ERROR_DEVICE);
            if (Devices[device].Initialized) return Fail(BASSError.BASS_ERROR_ALREADY);
            Devices[device].Initialized = true;
            _lastInit = device;
            t_device = device;
            t_deviceSet = true;
            return Ok();
        }
    }

    internal static bool Free()
    {
        lock (Gate)
        {
            Advance();
            if (!CurrentReady) return Fail(BASSError.BASS_ERROR_INIT);
            var device = Current;
            // Freeing a device frees every stream and mixer made on it.
            foreach (var c in Channels.Values.Where(c => c.Device == device).ToList()) Release(c);
            Devices[device].Initialized = false;
            if (_lastInit == device) _lastInit = Array.FindLastIndex(Devices, d => d.Initialized);
            return Ok();
        }
    }

    internal static void SetPlugged(int device, bool plugged)
    {
        lock (Gate)
        {
            Advance();
            Devices[device].Plugged = plugged;
        }
    }

    internal static bool SetDevice(int device)
    {
        lock (Gate)
        {
            if (device < 0 || device >= Devices.Length) return Fail(BASSError.BASS_ERROR_DEVICE);
            if (!Devices[device].Initialized) return Fail(BASSError.BASS_ERROR_INIT);
            t_device = device;
            t_deviceSet = true;
            return Ok();
        }
    }

    internal static bool SetConfig(BASSConfig option, int value)
    {
        lock (Gate)
        {
            // The value is only stored and nothing here reads it back or acts on it, whereas the
            // library applies the setting.
            Config[option] = value;
            return Ok();
        }
    }

    // ── streams and mixers ───────────────────────────────────────────────

    internal static int CreateFileStream(string file, long offset, long length, BASSFlag flags)
    {
        // The file is read outside the lock; only the result is checked in.
        var error = Probe(file, offset, length, out var freq, out var chans, out var seconds);
        lock (Gate)
        {
            if (!CurrentReady) return Fail(BASSError.BASS_ERROR_INIT, 0);
            if (error != BASSError.BASS_OK) return Fail(error, 0);
            var c = New(false, flags, freq, chans);
            c.File = file;
            c.Length = (long)Math.Round(seconds * freq) * c.Block;
            return Ok(c.Handle);
        }
    }

    internal static int CreateMixer(int freq, int chans, BASSFlag flags)
    {
        lock (Gate)
        {
            if (!CurrentReady) return Fail(BASSError.BASS_ERROR_INIT, 0);
            if (freq <= 0 || chans <= 0) return Fail(BASSError.BASS_ERROR_ILLPARAM, 0);
            return Ok(New(true, flags, freq, chans).Handle);
        }
    }

    private static Channel New(bool mixer, BASSFlag flags, int freq, int chans)
    {
        var c = new Channel
        {
            Handle = ++_lastHandle, IsMixer = mixer, Device = Current, Flags = flags,
            Decode = (flags & BASSFlag.BASS_STREAM_DECODE) != 0,
            Freq = freq, Chans = chans, SampleBytes = (flags & BASSFlag.BASS_SAMPLE_FLOAT) != 0 ? 4 : 2,
        };
        Channels[c.Handle] = c;
        return c;
    }

    internal static bool FreeChannel(int handle)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            Release(c);
            return Ok();
        }
    }

    private static void Release(Channel c)
    {
        Unplug(c);
        foreach (var source in c.Sources.ToList()) Unplug(source);
        foreach (var fx in c.Effects) FxOwners.Remove(fx.Handle);
        c.Effects.Clear();
        c.Syncs.Clear();
        Channels.Remove(c.Handle);
    }

    private static void Unplug(Channel c)
    {
        if (c.Mixer is null) return;
        c.Mixer.Sources.Remove(c);
        c.Mixer = null;
        c.Matrix = null;
        // Syncs set through the mixer go with the channel's place in it.
        c.Syncs.RemoveAll(s => s.MixerSync);
    }

    internal static bool AddToMixer(int mixer, int channel, BASSFlag flags)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(mixer, out var m) || !m.IsMixer || !Channels.TryGetValue(channel, out var c) || c == m)
                return Fail(BASSError.BASS_ERROR_HANDLE);
            if (!c.Decode) return Fail(BASSError.BASS_ERROR_DECODE);
            if (c.Mixer is not null) return Fail(BASSError.BASS_ERROR_ALREADY);
            c.Mixer = m;
            c.MixFlags = flags;
            m.Sources.Add(c);
            return Ok();
        }
    }

    internal static bool RemoveFromMixer(int channel)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(channel, out var c) || c.Mixer is null) return Fail(BASSError.BASS_ERROR_HANDLE);
            Unplug(c);
            return Ok();
        }
    }

    internal static bool SetMatrix(int channel, float[,] matrix)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(channel, out var c) || c.Mixer is null) return Fail(BASSError.BASS_ERROR_HANDLE);
            if ((c.MixFlags & BASSFlag.BASS_MIXER_MATRIX) == 0) return Fail(BASSError.BASS_ERROR_NOTAVAIL);
            if (matrix is null) return Fail(BASSError.BASS_ERROR_ILLPARAM);
            // The copied matrix is only kept for inspection and nothing is mixed, unlike BassMix,
            // which uses it to route the source's channels into the mixer's.
            c.Matrix = (float[,])matrix.Clone();
            return Ok();
        }
    }

    internal static BASSActive MixerChannelIsActive(int channel)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(channel, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, BASSActive.BASS_ACTIVE_STOPPED);
            return Ok(c.Mixer is null || (!c.IsMixer && c.Ended) ? BASSActive.BASS_ACTIVE_STOPPED : BASSActive.BASS_ACTIVE_PLAYING);
        }
    }

    internal static long MixerChannelGetPosition(int channel)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(channel, out var c) || c.Mixer is null) return Fail(BASSError.BASS_ERROR_HANDLE, -1L);
            return Ok(c.Bytes(c.Pos));
        }
    }

    // ── playback ─────────────────────────────────────────────────────────

    internal static bool Play(int handle, bool restart)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            if (c.Decode) return Fail(BASSError.BASS_ERROR_DECODE);
            if (restart)
            {
                c.Pos = 0;
                c.Ended = false;
            }
            c.State = BASSActive.BASS_ACTIVE_PLAYING;
            c.Started = true;
            return Ok();
        }
    }

    internal static bool Pause(int handle)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            if (c.Decode) return Fail(BASSError.BASS_ERROR_DECODE);
            if (c.State != BASSActive.BASS_ACTIVE_PLAYING) return Fail(BASSError.BASS_ERROR_NOPLAY);
            c.State = BASSActive.BASS_ACTIVE_PAUSED;
            return Ok();
        }
    }

    internal static bool Stop(int handle)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            c.State = BASSActive.BASS_ACTIVE_STOPPED;
            c.Started = false; // the buffered audio is dropped
            return Ok();
        }
    }

    internal static BASSActive IsActive(int handle)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, BASSActive.BASS_ACTIVE_STOPPED);
            // A decoding channel is active while it has data left.
            if (c.Decode) return Ok(!c.IsMixer && c.Ended ? BASSActive.BASS_ACTIVE_STOPPED : BASSActive.BASS_ACTIVE_PLAYING);
            if (c.State == BASSActive.BASS_ACTIVE_PLAYING && !Devices[c.Device].Plugged) return Ok(BASSActive.BASS_ACTIVE_PAUSED_DEVICE);
            return Ok(c.State == BASSActive.BASS_ACTIVE_PLAYING && c.Stalled ? BASSActive.BASS_ACTIVE_STALLED : c.State);
        }
    }

    internal static bool SetChannelDevice(int handle, int device)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            if (device < 0 || device >= Devices.Length) return Fail(BASSError.BASS_ERROR_DEVICE);
            if (!Devices[device].Initialized) return Fail(BASSError.BASS_ERROR_INIT);
            c.Device = device;
            return Ok();
        }
    }

    internal static long GetPosition(int handle, BASSMode mode)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, -1L);
            var pos = c.Pos;
            // The decode position always runs a fixed 0.5 s ahead of the playback position once
            // the channel has started, clamped to the length, whereas the library's lead depends
            // on how much it has actually buffered.
            if ((mode & BASSMode.BASS_POS_DECODE) != 0 && !c.Decode && c.Started) pos += BufferSec;
            return Ok(c.Bytes(pos));
        }
    }

    internal static bool SetPosition(int handle, long pos)
    {
        lock (Gate)
        {
            Advance();
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            if (pos < 0 || (c.Length >= 0 && pos >= c.Length)) return Fail(BASSError.BASS_ERROR_POSITION);
            c.Pos = pos / c.BytesPerSec;
            c.Ended = false;
            return Ok();
        }
    }

    internal static long GetLength(int handle)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, -1L);
            return c.Length < 0 ? Fail(BASSError.BASS_ERROR_NOTAVAIL, -1L) : Ok(c.Length);
        }
    }

    internal static long Seconds2Bytes(int handle, double sec)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, -1L);
            return Ok((long)Math.Floor(sec * c.BytesPerSec + 1e-6) / c.Block * c.Block);
        }
    }

    internal static double Bytes2Seconds(int handle, long pos)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, -1.0);
            if (pos < 0) return Fail(BASSError.BASS_ERROR_ILLPARAM, -1.0);
            return Ok(pos / c.BytesPerSec);
        }
    }

    /// <summary>Sets an attribute, or slides it there linearly over <paramref name="ms"/> (ms &lt; 0: set at once).</summary>
    internal static bool SetAttribute(int handle, BASSAttribute attrib, float value, int ms)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            // Volume is the only attribute this stub knows, so any other attribute number fails
            // with BASS_ERROR_ILLTYPE where the library would accept it.
            if (!Enum.IsDefined(attrib)) return Fail(BASSError.BASS_ERROR_ILLTYPE);
            var now = Stopwatch.GetTimestamp();
            var from = c.Attributes.TryGetValue(attrib, out var old) ? old.Value(now) : 1f;
            c.Attributes[attrib] = new Slide { From = from, To = value, Start = now, Ms = ms };
            return Ok();
        }
    }

    // ── syncs and effects ────────────────────────────────────────────────

    internal static int SetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user, bool mixer)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c) || (mixer && c.Mixer is null)) return Fail(BASSError.BASS_ERROR_HANDLE, 0);
            var kind = type & ~BASSSync.BASS_SYNC_MIXTIME;
            if (kind is not (BASSSync.BASS_SYNC_POS or BASSSync.BASS_SYNC_END)) return Fail(BASSError.BASS_ERROR_ILLTYPE, 0);
            if (proc is null) return Fail(BASSError.BASS_ERROR_ILLPARAM, 0);
            var sync = new Sync(++_lastHandle, kind == BASSSync.BASS_SYNC_END, param, proc, user, mixer);
            c.Syncs.Add(sync);
            return Ok(sync.Handle);
        }
    }

    internal static int SetFX(int handle, BASSFXType type, int priority)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE, 0);
            // Only the damp and compressor2 effect types pass here, while the library also accepts
            // its other effect types.
            if (!Enum.IsDefined(type)) return Fail(BASSError.BASS_ERROR_ILLTYPE, 0);
            var fx = new Fx(++_lastHandle, type, priority);
            c.Effects.Add(fx);
            FxOwners[fx.Handle] = c;
            return Ok(fx.Handle);
        }
    }

    internal static bool RemoveFX(int handle, int fx)
    {
        lock (Gate)
        {
            if (!Channels.TryGetValue(handle, out var c) || c.Effects.RemoveAll(e => e.Handle == fx) == 0) return Fail(BASSError.BASS_ERROR_HANDLE);
            FxOwners.Remove(fx);
            return Ok();
        }
    }

    internal static bool SetFXParameters(int fx, object par)
    {
        lock (Gate)
        {
            if (!FxOwners.TryGetValue(fx, out var c)) return Fail(BASSError.BASS_ERROR_HANDLE);
            var effect = c.Effects.First(e => e.Handle == fx);
            var fits = effect.Type switch
            {
                BASSFXType.BASS_FX_BFX_DAMP => par is BASS_BFX_DAMP,
                BASSFXType.BASS_FX_BFX_COMPRESSOR2 => par is BASS_BFX_COMPRESSOR2,
                _ => false,
            };
            if (!fits) return Fail(BASSError.BASS_ERROR_ILLPARAM);
            // Only the parameters' text is recorded, for Snapshot to show, and no sound is
            // processed, unlike BASS_FX, which applies the effect.
            effect.Parameters = par.ToString() ?? "";
            return Ok();
        }
    }

    // ── the clock ────────────────────────────────────────────────────────

    // Moves every playing output, and what its mixers pull, on to now. Caller holds Gate.
    private static void Advance()
    {
        var now = Stopwatch.GetTimestamp();
        var dt = (now - _lastAdvance) / (double)Stopwatch.Frequency;
        _lastAdvance = now;
        if (dt <= 0) return;
        foreach (var c in Channels.Values)
        {
            // An output whose device is pulled out stands still.
            if (!c.Decode && c.State == BASSActive.BASS_ACTIVE_PLAYING && Devices[c.Device].Plugged) Step(c, dt);
        }
    }

    private static void Step(Channel c, double dt)
    {
        if (!c.IsMixer)
        {
            Move(c, dt);
            return;
        }
        if (c.Stalled) return;
        c.Pos += dt;
        foreach (var source in c.Sources.ToList()) Step(source, dt);
    }

    private static void Move(Channel c, double dt)
    {
        if (c.Ended)
        {
            if (!c.Decode) c.State = BASSActive.BASS_ACTIVE_STOPPED;
            return;
        }
        var from = c.Bytes(c.Pos);
        c.Pos = Math.Min(c.Pos + dt, c.LengthSec);
        var to = c.Bytes(c.Pos);
        foreach (var s in c.Syncs)
        {
            if (!s.End && s.Param >= from && s.Param < to) Due.Add((s, c.Handle));
        }
        if (c.Pos < c.LengthSec) return;
        c.Ended = true;
        foreach (var s in c.Syncs)
        {
            if (s.End) Due.Add((s, c.Handle));
        }
        if (!c.Decode) c.State = BASSActive.BASS_ACTIVE_STOPPED;
    }

    private static void Run()
    {
        while (true)
        {
            Thread.Sleep(20);
            List<(Sync Sync, int Channel)> due;
            string? line = null;
            lock (Gate)
            {
                Advance();
                // A sync removed or freed since it was reached does not fire.
                due = Due.Where(d => Channels.TryGetValue(d.Channel, out var c) && c.Syncs.Contains(d.Sync)).ToList();
                Due.Clear();
                var now = Stopwatch.GetTimestamp();
                // Every five seconds while some output plays, a status line goes to standard
                // error, and also to the file named by FENVALIN_BASS_STANDIN_LOG when that
                // variable is set. The library writes no such log.
                if (Stopwatch.GetElapsedTime(_lastLog, now) >= LogEvery
                    && Channels.Values.Any(c => !c.Decode && c.State == BASSActive.BASS_ACTIVE_PLAYING))
                {
                    _lastLog = now;
                    line = Describe(now);
                }
            }

            foreach (var (sync, channel) in due)
            {
                try { sync.Proc(sync.Handle, channel, 0, sync.User); }
                catch (Exception ex) { Console.Error.WriteLine($"[bass-stand-in] sync {sync.Handle} on {channel} threw: {ex}"); }
            }

            if (line is not null) Log(line);
        }
    }

    private static void Log(string line)
    {
        Console.Error.WriteLine(line);
        if (Environment.GetEnvironmentVariable("FENVALIN_BASS_STANDIN_LOG") is not { Length: > 0 } path) return;
        try { File.AppendAllText(path, line + Environment.NewLine); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException) { Console.Error.WriteLine($"[bass-stand-in] cannot write {path}: {ex.Message}"); }
    }

    private static string Describe(long now)
    {
        var text = new StringBuilder(FormattableString.Invariant($"[bass-stand-in] {DateTime.Now:HH:mm:ss}"));
        foreach (var c in Channels.Values)
        {
            text.Append(FormattableString.Invariant($" | #{c.Handle} {(c.IsMixer ? "mixer" : "stream")} dev {c.Device}"));
            if (c.Mixer is not null) text.Append(FormattableString.Invariant($" in #{c.Mixer.Handle}"));
            text.Append(FormattableString.Invariant($" {StateOf(c)} {c.Pos:0.0}s"));
            if (c.Length >= 0) text.Append(FormattableString.Invariant($"/{c.LengthSec:0.0}s"));
            text.Append(FormattableString.Invariant($" vol {c.Volume(now):0.00}"));
            if (c.File is not null) text.Append($" '{Path.GetFileName(c.File)}'");
        }
        return text.ToString();
    }

    // ── inspection ───────────────────────────────────────────────────────

    private static string StateOf(Channel c)
    {
        if (!c.IsMixer && c.Ended) return "ended";
        var root = c;
        while (root.Decode && root.Mixer is not null) root = root.Mixer;
        if (root.Decode) return "idle";
        if (root.State == BASSActive.BASS_ACTIVE_PLAYING && !Devices[root.Device].Plugged) return "paused-device";
        if (root.State == BASSActive.BASS_ACTIVE_PLAYING && (root.Stalled || c.Stalled)) return "stalled";
        return root.State switch
        {
            BASSActive.BASS_ACTIVE_PLAYING => "playing",
            BASSActive.BASS_ACTIVE_PAUSED => "paused",
            _ => "stopped",
        };
    }

    internal static IReadOnlyList<BassStandInChannel> Snapshot()
    {
        lock (Gate)
        {
            Advance();
            var now = Stopwatch.GetTimestamp();
            return Channels.Values.OrderBy(c => c.Handle).Select(c =>
            {
                var heard = c.Volume(now);
                for (var m = c.Mixer; m is not null; m = m.Mixer) heard *= m.Volume(now);
                return new BassStandInChannel(
                    c.Handle, c.IsMixer ? "mixer" : "stream", c.Decode, c.Device, c.Mixer?.Handle ?? 0, c.File, StateOf(c),
                    c.Pos, c.LengthSec, c.Volume(now), heard, (float[,]?)c.Matrix?.Clone(),
                    c.Effects.OrderByDescending(e => e.Priority).Select(e => $"{e.Type} #{e.Handle} prio {e.Priority}: {e.Parameters}").ToList());
            }).ToList();
        }
    }

    internal static IReadOnlyList<BassStandInDevice> DeviceSnapshot()
    {
        lock (Gate)
        {
            return Devices.Select((d, i) => new BassStandInDevice(i, d.Name, d.Driver, d.IsDefault, d.Initialized, d.Speakers, d.Freq)).ToList();
        }
    }

    // ── files ────────────────────────────────────────────────────────────

    // Reads the format and duration of a file: from the header of a WAV, else from its size at a fixed byte rate.
    private static BASSError Probe(string file, long offset, long length, out int freq, out int chans, out double seconds)
    {
        freq = 44100;
        chans = 2;
        seconds = 0;
        try
        {
            using var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            var size = stream.Length - offset;
            if (length > 0) size = Math.Min(size, length);
            if (size <= 0) return BASSError.BASS_ERROR_FILEFORM;
            stream.Position = offset;
            using var reader = new BinaryReader(stream, Encoding.ASCII, leaveOpen: true);
            var head = reader.ReadBytes(12);
            if (head.Length == 12 && Encoding.ASCII.GetString(head, 0, 4) == "RIFF" && Encoding.ASCII.GetString(head, 8, 4) == "WAVE")
                return ProbeWav(reader, offset + size, out freq, out chans, out seconds);
            // A file that is not a WAV is not decoded. Its length is guessed from its size at
            // 16000 bytes a second and it is reported as 44100 Hz stereo, while the library reads
            // the real format and length, and refuses a file it cannot decode.
            seconds = size / FixedFileByteRate;
            return BASSError.BASS_OK;
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException or ArgumentException or NotSupportedException)
        {
            return BASSError.BASS_ERROR_FILEOPEN;
        }
    }

    private static BASSError ProbeWav(BinaryReader reader, long end, out int freq, out int chans, out double seconds)
    {
        freq = 0;
        chans = 0;
        seconds = 0;
        var byteRate = 0;
        var stream = reader.BaseStream;
        while (stream.Position + 8 <= end)
        {
            var id = Encoding.ASCII.GetString(reader.ReadBytes(4));
            long size = reader.ReadUInt32();
            var body = stream.Position;
            if (id == "fmt " && size >= 16)
            {
                reader.ReadUInt16(); // format tag
                chans = reader.ReadUInt16();
                freq = reader.ReadInt32();
                byteRate = reader.ReadInt32();
            }
            else if (id == "data")
            {
                if (chans <= 0 || freq <= 0 || byteRate <= 0) return BASSError.BASS_ERROR_FILEFORM;
                seconds = Math.Min(size, end - body) / (double)byteRate;
                return BASSError.BASS_OK;
            }
            stream.Position = body + size + (size & 1);
        }
        return BASSError.BASS_ERROR_FILEFORM;
    }
}
