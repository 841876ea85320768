namespace FenvaLin.Player.Core.Audio;

/// <summary>What changed in a zone's audio device configuration.</summary>
internal enum ZoneDeviceChange
{
    /// <summary>
    /// None is the zero value, so an unset change means nothing changed.
    /// </summary>
    None,
    Output,
    Device,
    Rebuild,
}
