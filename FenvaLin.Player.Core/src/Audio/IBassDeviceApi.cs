using Un4seen.Bass;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// The narrow BASS seam the device code reads through.
/// </summary>
internal interface IBassDeviceApi
{
    /// <summary>Device count.</summary>
    int DeviceCount();

    /// <summary>The entry snapshot at a slot.</summary>
    BassDeviceEntry? Entry(int index);

    /// <summary>Initializes the device at a slot.</summary>
    BASSError Init(int index);

    /// <summary>Selects the device at a slot.</summary>
    bool Select(int index);

    /// <summary>
    /// The output's channels and sample rate; null when no qualifying output
    /// exists.
    /// </summary>
    (int Speakers, int SamplingRate)? OutputOf(int index);
}
