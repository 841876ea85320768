using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// One audio endpoint the machine can open, on any backend (<see cref="AudioBackends"/>). WASAPI
/// and ASIO and virtual devices each have a stable, order-independent id; for the classic drivers
/// — MME, DirectSound, Core Audio — that id is the device's position in a list that is re-counted
/// on every start and shifts the moment a device is plugged in, unplugged, or switched on or off,
/// so it identifies a device only while nothing has changed. Name is therefore a type-qualified
/// <c>"type_name"</c> — the device type followed by the OS-supplied display name. The type is what
/// keeps a physical device and a virtual one that advertise the same name apart
/// (<see cref="AudioIdentifier"/>); the name keeps the zone legible and covers a renamed driver.
/// </summary>
/// <param name="DeviceIndex">Index identifying the endpoint within <paramref name="Driver"/> — see Note.</param>
/// <param name="Name">Type-qualified friendly name, as the driver itself reports it.</param>
/// <param name="Driver">Which driver the endpoint belongs to — an <see cref="AudioBackends"/> value.</param>
/// <param name="SpeakerCount">Channel count for PA sound-card assignment and mask display.</param>
/// <param name="IsDefault">True if this is the driver's default render endpoint.</param>
/// <param name="IsEnabled">
/// True if the OS reports the endpoint as selectable and usable (WASAPI: <c>DEVICE_STATE</c>—the
/// unplayed state, disabled or disconnected, covers both; the rest: BASS device flags). Unified
/// across backends, so <see cref="ISoundDeviceService.ReadAvailableDeviceNames"/> is plain
/// filtering everywhere.
/// </param>
/// <param name="SampleRate">
/// The endpoint's native sample rate in Hz, as the OS reports it (WASAPI:
/// <c>PKEY_AudioEngine_DeviceFormat</c>—the engine's mix format—used even while the device is
/// exclusively held by another application; the rest: the driver detail queried at attach time).
/// Plain data on every backend — device management reads it here instead of re-querying the OS.
/// The one number <c>StreamManager</c> reads, attaching a stream to the endpoint as they share
/// it — opening a stream at any other rate puts the two in different domains and the device forces both ways
/// toward its native engine rate, leaving the stream muted. 0 when unknown; the streams then
/// resample to the device — the old behavior.
/// </param>
/// <remarks>
/// Note: Index is temporary identifier (MME and DS devices may change their IDs when system sound devices are plugged/unplugged,
/// AS3.0 devices do not have and identifiers). For WASAPI, the BASS device index and WASAPI device index do not always match.
/// </remarks>
public record SoundDeviceInfo(
    int DeviceIndex,
    string Name,
    string Driver,
    int SpeakerCount,
    bool IsDefault,
    bool IsEnabled,
    int SampleRate);

/// <summary>
/// Enumerates audio output devices. The interface is backend-neutral —
/// <see cref="AudioBackends.Wasapi"/>, <see cref="AudioBackends.Asio"/> and
/// <see cref="AudioBackends.ClassicOutput"/> are separate implementations over one shared
/// classic driver cache — so any surface can depend on it not knowing which driver a
/// running process is linked against.
/// </summary>
public interface ISoundDeviceService
{
    /// <summary>
    /// Loads the device cache once. Called at server startup so the cache is warm before
    /// requests arrive. <see cref="InvalidateCache"/> (immediate re-probe) still forces a
    /// refresh whenever a caller needs one — boot-time enumeration must not be treated as
    /// inherently suspect.
    /// </summary>
    Task InitializeAsync(CancellationToken ct = default);

    /// <summary>Every endpoint this service's driver can open, selectable or not, with full detail — the UI's device list.</summary>
    IReadOnlyList<SoundDeviceInfo> GetSoundDevices();

    /// <summary>
    /// Flushes any device cache this process observes and reports whether a cache was there to
    /// flush. The base implementation flushes nothing and reports true.
    /// </summary>
    bool InvalidateCache() => true;

    /// <summary>
    /// Names of the devices a caller should treat as present right now — exactly the devices
    /// the OS reports as selectable and usable. The base implementation filters
    /// <see cref="GetSoundDevices"/> on that flag; a backend with a cheaper or fresher way to
    /// ask may override.
    /// </summary>
    IReadOnlyList<string> ReadAvailableDeviceNames() =>
        GetSoundDevices().Where(d => d.IsEnabled).Select(d => d.Name).ToList();

    /// <summary>
    /// Device names of the current Windows render defaults — the alias a zone's reserved
    /// Default radio output follows when its device name is/isn't relayed at play time
    /// (<see cref="OutputSettings.RelayDefaultAlias"/>). Role names in the alias terms
    /// (<see cref="DefaultDeviceAlias.Multimedia"/>, <see cref="DefaultDeviceAlias.Communications"/>)
    /// mark deliberate inline markers in a device name. WASAPI reports the actual endpoints,
    /// multimedia first; the BASS backends only have the legacy notion — the default output,
    /// and a marker meaning it. Empty when nothing is relayed at all.
    /// </summary>
    IReadOnlyList<string> ReadDefaultAliases() => Array.Empty<string>();

    /// <summary>
    /// Fires when the set of usable output devices changes (a device is plugged in, removed, or a
    /// BASS output is freed), after the cache has been invalidated. Subscribe to react without
    /// polling — e.g. to re-resolve a zone that was configured for a device that just returned.
    /// Already-open streams are unaffected: their device is selected once at BASS_Init and never
    /// switched mid-stream (switching corrupts the Windows audio
    /// stack). Backends that cannot observe device changes simply never raise it.
    /// </summary>
    event Action? OutputChanged { add { } remove { } }
}
