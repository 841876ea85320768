using FenvaLin.Player.Core.Audio;
using FenvaLin.Player.Core.Services;
using FenvaLin.Player.Core.Sync;

namespace FenvaLin.Player.Core.Activity;

/// <summary>
/// Device-local signal sources resolved from the player's own host.
/// </summary>
/// <param name="Connection">Live connection watch instance.</param>
/// <param name="Audio">Current audio engine.</param>
/// <param name="Sounds">Current sound-device service.</param>
/// <param name="Sync">Sync service.</param>
/// <param name="Block">Playback-block state.</param>
/// <param name="Clock">
/// <see cref="TimeProvider"/> for the host. Used as the fallback for
/// <c>HoursClock</c> when <paramref name="LocationClock"/> is null.
/// </param>
/// <param name="LocationClock">
/// Optional separate <see cref="TimeProvider"/>; when set, <c>HoursClock</c>
/// returns it instead of <paramref name="Clock"/>.
/// </param>
public sealed record DeviceSignalSources(
    ConnectionWatch Connection,
    IAudioEngine Audio,
    ISoundDeviceService Sounds,
    ISyncService Sync,
    PlaybackBlockState Block,
    TimeProvider Clock,
    TimeProvider? LocationClock = null)
{
    /// <summary>
    /// Computed on every read rather than stored, so a null LocationClock always yields Clock and
    /// callers never get null here.
    /// </summary>
    public TimeProvider HoursClock => LocationClock ?? Clock;
}
