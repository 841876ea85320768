// Stand-in for Bass.Net (the audio device library): no registry serves it and its native library is not here; it keeps device and channel state in memory and makes no sound.
namespace Un4seen.Bass;

/// <summary>
/// Only a subset of the library's error codes is declared here, so this stub never reports any of
/// the library's other codes.
/// </summary>
public enum BASSError
{
    BASS_OK = 0,
    BASS_ERROR_FILEOPEN = 2,
    BASS_ERROR_HANDLE = 5,
    BASS_ERROR_POSITION = 7,
    BASS_ERROR_INIT = 8,
    BASS_ERROR_ALREADY = 14,
    BASS_ERROR_ILLTYPE = 19,
    BASS_ERROR_ILLPARAM = 20,
    BASS_ERROR_DEVICE = 23,
    BASS_ERROR_NOPLAY = 24,
    BASS_ERROR_NOTAVAIL = 37,
    BASS_ERROR_DECODE = 38,
    BASS_ERROR_FILEFORM = 41,
}

public enum BASSActive
{
    BASS_ACTIVE_STOPPED = 0,
    BASS_ACTIVE_PLAYING = 1,
    BASS_ACTIVE_STALLED = 2,
    BASS_ACTIVE_PAUSED = 3,
    BASS_ACTIVE_PAUSED_DEVICE = 4,
}

public enum BASSAttribute
{
    BASS_ATTRIB_VOL = 2,
}

public enum BASSConfig
{
    BASS_CONFIG_IOS_MIXAUDIO = 34,
}

[Flags]
public enum BASSDeviceInfo
{
    BASS_DEVICE_NONE = 0,
    BASS_DEVICE_ENABLED = 1,
    BASS_DEVICE_DEFAULT = 2,
    BASS_DEVICE_INIT = 4,
    BASS_DEVICE_LOOPBACK = 8,
}

[Flags]
public enum BASSFlag
{
    BASS_DEFAULT = 0,
    BASS_SAMPLE_FLOAT = 0x100,
    BASS_MIXER_MATRIX = 0x10000,
    BASS_MIXER_NONSTOP = 0x20000,
    BASS_STREAM_DECODE = 0x200000,
}

[Flags]
public enum BASSInit
{
    BASS_DEVICE_DEFAULT = 0,
    BASS_DEVICE_SPEAKERS = 0x800,
}

[Flags]
public enum BASSMode
{
    BASS_POS_BYTES = 0,
    BASS_POS_DECODE = 0x10000000,
}

[Flags]
public enum BASSSync
{
    BASS_SYNC_POS = 0,
    BASS_SYNC_END = 2,
    BASS_SYNC_MIXTIME = 0x40000000,
}

public enum BASSFXType
{
    BASS_FX_BFX_DAMP = 0x10008,
    BASS_FX_BFX_COMPRESSOR2 = 0x10011,
}

/// <summary>Called when a sync set on a channel is reached (on the stand-in's mixing thread).</summary>
public delegate void SYNCPROC(int handle, int channel, int data, IntPtr user);

public sealed class BASS_DEVICEINFO
{
    public string name = "";
    public string driver = "";
    public BASSDeviceInfo status;

    public bool IsEnabled => (status & BASSDeviceInfo.BASS_DEVICE_ENABLED) != 0;
    public bool IsDefault => (status & BASSDeviceInfo.BASS_DEVICE_DEFAULT) != 0;
}

/// <summary>
/// Only speakers and freq exist here, while the library's BASS_INFO also carries further fields,
/// such as latency and buffer sizes.
/// </summary>
public sealed class BASS_INFO
{
    public int speakers;
    public int freq;
}

public static class BassNet
{
    /// <summary>Accepted and ignored: a key unlocks nothing here, and playback works without one, as with the free library.</summary>
    public static void Registration(string eMail, string registrationKey)
    {
    }
}

public static class Bass
{
    public static int BASS_GetDeviceCount() => StandIn.DeviceCount();
    public static BASS_DEVICEINFO? BASS_GetDeviceInfo(int device) => StandIn.GetDeviceInfo(device);
    public static BASS_INFO? BASS_GetInfo() => StandIn.GetInfo();
    /// <summary>
    /// The requested rate, the init flags and the window handle are all dropped here: the device
    /// keeps its fixed simulated rate and speaker count, whereas the library sets up its output
    /// with them.
    /// </summary>
    public static bool BASS_Init(int device, int freq, BASSInit flags, IntPtr win) => StandIn.Init(device, freq);
    public static bool BASS_Free() => StandIn.Free();
    public static bool BASS_SetDevice(int device) => StandIn.SetDevice(device);
    public static bool BASS_SetConfig(BASSConfig option, int newValue) => StandIn.SetConfig(option, newValue);
    public static BASSError BASS_ErrorGetCode() => StandIn.Error;

    public static int BASS_StreamCreateFile(string file, long offset, long length, BASSFlag flags) => StandIn.CreateFileStream(file, offset, length, flags);
    public static bool BASS_StreamFree(int handle) => StandIn.FreeChannel(handle);

    public static bool BASS_ChannelPlay(int handle, bool restart) => StandIn.Play(handle, restart);
    public static bool BASS_ChannelPause(int handle) => StandIn.Pause(handle);
    public static bool BASS_ChannelStop(int handle) => StandIn.Stop(handle);
    public static BASSActive BASS_ChannelIsActive(int handle) => StandIn.IsActive(handle);
    public static bool BASS_ChannelSetDevice(int handle, int device) => StandIn.SetChannelDevice(handle, device);

    public static long BASS_ChannelGetPosition(int handle) => StandIn.GetPosition(handle, BASSMode.BASS_POS_BYTES);
    public static long BASS_ChannelGetPosition(int handle, BASSMode mode) => StandIn.GetPosition(handle, mode);
    public static bool BASS_ChannelSetPosition(int handle, long pos) => StandIn.SetPosition(handle, pos);
    public static long BASS_ChannelGetLength(int handle) => StandIn.GetLength(handle);
    public static long BASS_ChannelSeconds2Bytes(int handle, double pos) => StandIn.Seconds2Bytes(handle, pos);
    public static double BASS_ChannelBytes2Seconds(int handle, long pos) => StandIn.Bytes2Seconds(handle, pos);

    public static bool BASS_ChannelSetAttribute(int handle, BASSAttribute attrib, float value) => StandIn.SetAttribute(handle, attrib, value, -1);
    public static bool BASS_ChannelSlideAttribute(int handle, BASSAttribute attrib, float value, int time) => StandIn.SetAttribute(handle, attrib, value, time);

    public static int BASS_ChannelSetSync(int handle, BASSSync type, long param, SYNCPROC proc, IntPtr user) => StandIn.SetSync(handle, type, param, proc, user, mixer: false);

    public static int BASS_ChannelSetFX(int handle, BASSFXType type, int priority) => StandIn.SetFX(handle, type, priority);
    public static bool BASS_ChannelRemoveFX(int handle, int fx) => StandIn.RemoveFX(handle, fx);
    public static bool BASS_FXSetParameters(int handle, object par) => StandIn.SetFXParameters(handle, par);
}
