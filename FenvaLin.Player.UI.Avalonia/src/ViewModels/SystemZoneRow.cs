using FenvaLin.Player.Core.Activity;

namespace FenvaLin.Player.UI.Avalonia.ViewModels;

/// <summary>
/// One configured zone as the System page shows it, with its audio state. A zone whose device is
/// not visible to the system is <see cref="ZoneAudioState.DeviceMissing"/> and says so.
/// <see cref="Channel"/> and <see cref="State"/> are presentation-ready strings.
/// </summary>
public sealed record SystemZoneRow( string Zone, string Device, string Channel, string State, ZoneAudioState AudioState, bool IsNotPlaying = false )
{
    /// <summary>The channel phrase as it reads after the device name.</summary>
    public string ChannelSuffix => " · " + Channel;
    /// <summary>The status line's zone part: device, then its channel.</summary>
    public string DeviceLine => Device + ChannelSuffix;
    /// <summary>True when audio is present and something is to play.</summary>
    public bool IsReady => AudioState == ZoneAudioState.Ready && !IsNotPlaying;
    /// <summary>
    /// Only DeviceMissing switches the zone glyph to volume-x. A zone that is Ok but not
    /// playing keeps the speaker glyph, yet gets the alert state icon because IsReady is false.
    /// </summary>
    public bool IsMissing => AudioState == ZoneAudioState.DeviceMissing;
    /// <summary>
    /// Unknown is neither ready nor missing, so it shows the speaker glyph with the alert state
    /// icon.
    /// </summary>
    public bool IsUnknown => AudioState == ZoneAudioState.Unknown;

    /// <summary>The zone glyph: a missing device is the zone with its sound off.</summary>
    public string Icon => IsMissing ? "volume-x" : "speaker";

    /// <summary>
    /// The state line's glyph: a check when ready, otherwise an alert.
    /// </summary>
    public string StateIcon => IsReady ? "check" : "alert-circle";
}
