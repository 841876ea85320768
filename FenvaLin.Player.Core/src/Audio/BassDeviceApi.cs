using Un4seen.Bass;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Wraps the platform's <c>Bass.BASS_*</c> device enumeration. Everything it
/// exposes is plain strings, ints and bools - so the builtin service can be tested without the
/// native library.
/// </summary>
internal sealed class BassDeviceApi : IBassDeviceApi
{
    public int DeviceCount() => Bass.BASS_GetDeviceCount();

    public BassDeviceEntry? Entry(int index)
    {
        var entry = Bass.BASS_GetDeviceInfo(index);

        if (entry is null)
        {
            return null;
        }

        // Masks one status bit: a loopback device reports it alongside other bits such as enabled,
        // so a plain equality test on status would miss it.
        var isLoopback = (entry.status & BASSDeviceInfo.BASS_DEVICE_LOOPBACK) == BASSDeviceInfo.BASS_DEVICE_LOOPBACK;

        // A nameless slot is listed as "Device 3" for index 3, so every entry has a name to show
        // and match.
        return new BassDeviceEntry(entry.name ?? $"Device {index}", entry.driver ?? "", entry.IsEnabled, entry.IsDefault, isLoopback);
    }

    public BASSError Init(int index)
    {
        if (!Bass.BASS_Init(index, 44100, BASSInit.BASS_DEVICE_SPEAKERS, IntPtr.Zero))
        {
            return Bass.BASS_ErrorGetCode();
        }
        return BASSError.BASS_OK;
    }

    /// <summary>
    /// Output's speaker count and sampling rate (44100 when unknown - that's what an output is
    /// opened at), or null when <see cref="Bass.BASS_SetDevice"/> refuses the device.
    /// </summary>
    public (int Speakers, int SamplingRate)? OutputOf(int index)
    {
        if (!Bass.BASS_SetDevice(index))
        {
            return null;
        }
        var info = Bass.BASS_GetInfo();

        // A device that selects but reports no info is still listed, with 0 speakers at 44100 Hz.
        return info is not null ? (info.speakers, info.freq) : (0, 44100);
    }

    public bool Select(int index) => Bass.BASS_SetDevice(index);
}
