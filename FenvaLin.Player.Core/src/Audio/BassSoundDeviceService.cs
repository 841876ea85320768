using Microsoft.Extensions.Logging;
using Un4seen.Bass;

namespace FenvaLin.Player.Core.Audio;

/// <summary>
/// Opens every enabled BASS output once, then serves names, indexes and speaker counts from a
/// cached list. With a media output route, only the default output is listed and the other entries
/// resolve to it.
/// </summary>
public class BassSoundDeviceService : ISoundDeviceService
{
    // A media output's worth: used when the platform answers the channel count
    // with nothing.
    internal const int UnknownMediaChannels = 2;

    // Device 0 is BASS's own "No sound" entry - so every loop starts at 1.
    private readonly ILogger<BassSoundDeviceService> _logger;
    private readonly IBassDeviceApi _bass;
    private readonly IMediaOutputRoute? _route;

    private System.Collections.Generic.List<SoundDeviceInfo>? _cachedDevices;
    private bool _initialized;

    // BASS_Init can fail for one device while others succeed: such a device is
    // excluded from the device list, while index-targeted probes (TryReinitDevice,
    // IsDeviceAvailable) keep using its index directly.
    // keyed by device index
    private readonly System.Collections.Generic.Dictionary<int, bool> _opened = new();

    // names that are streams of the default output
    private System.Collections.Generic.IReadOnlySet<string> _aliases = new System.Collections.Generic.HashSet<string>();

    internal static readonly EventId DevicesOpenedEvent = new(4101, "SoundDevicesOpened");
    internal static readonly EventId NoDeviceOpenedEvent = new(4102, "NoSoundDeviceOpened");
    internal static readonly EventId DeviceNotOpenedEvent = new(4103, "SoundDeviceNotOpened");
    internal static readonly EventId MediaChannelsUnknownEvent = new(4104, "MediaOutputChannelsUnknown");

    public BassSoundDeviceService(ILogger<BassSoundDeviceService> logger, IMediaOutputRoute? route = null)
        : this(logger, new BassDeviceApi(), route)
    {
    }

    internal BassSoundDeviceService(ILogger<BassSoundDeviceService> logger, IBassDeviceApi bass, IMediaOutputRoute? route = null)
    {
        _logger = logger;
        _bass = bass;
        _route = route;
    }

    public event Action? OutputChanged
    {
        add { if (_route is not null) _route.Changed += value; }
        remove { if (_route is not null) _route.Changed -= value; }
    }

    // With a media output route, every non-default entry is a stream of the default output.
    // Single place that checks it.
    private bool IsAlias(BassDeviceEntry entry) => _route is not null && !entry.IsDefault;

    public Task InitializeAsync(CancellationToken ct = default)
    {
        // The flag is set only after OpenDevices returns, so if it throws, a later call tries
        // again.
        if (_initialized) return Task.CompletedTask;

        try
        {
            // iOS / Catalyst: the host owns the AVAudioSession, so BASS is kept
            // out of it. Must run before BASS_Init.
            if (OperatingSystem.IsIOS() || OperatingSystem.IsMacCatalyst())
            {
                Bass.BASS_SetConfig(BASSConfig.BASS_CONFIG_IOS_MIXAUDIO, 16);
                _logger.LogInformation("[BASS] iOS: AVAudioSession management disabled (host owns session)");
            }

            var opened = OpenDevices();
            // Set even when nothing opened: list calls then return empty lists instead of
            // refusing.
            _initialized = true;

            if (opened == 0)
            {
                _logger.LogWarning(NoDeviceOpenedEvent, "[BASS] Audio library initialized - no output device could be opened, nothing to play on");
            }
            else
            {
                _logger.LogInformation(DevicesOpenedEvent, "[BASS] Audio library initialized - {Count} device(s) opened", opened);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[BASS] Failed to initialize audio library");
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Opens every enabled output device, records the outcome and returns how many opened.
    /// </summary>
    private int OpenDevices()
    {
        var opened = 0;
        var count = _bass.DeviceCount();

        // Index 0 is the "No sound" entry, so a count of 1 or less opens nothing.
        for (var index = 1; index < count; index++)
        {
            var entry = _bass.Entry(index);

            if (entry is null || !entry.IsEnabled) continue;

            var result = _bass.Init(index);
            // ALREADY counts as open, so a second pass (InvalidateCache) keeps devices that are
            // already initialized.
            var openOk = result == BASSError.BASS_OK || result == BASSError.BASS_ERROR_ALREADY;

            // Recorded on both outcomes, so a device that failed earlier and opens now becomes
            // listable again.
            Record(index, openOk);
            if (openOk)
            {
                opened++;
                continue;
            }
            _logger.LogWarning(DeviceNotOpenedEvent, "[BASS] Device {Index} '{Name}' could not be opened: {Error} - left out of the device list", index, entry.Name, result);
        }

        return opened;
    }

    // Single place that writes the opened map.
    private void Record(int deviceIndex, bool opened)
    {
        lock (_opened)
        {
            _opened[deviceIndex] = opened;
        }
    }

    private bool DidNotOpen(int deviceIndex)
    {
        lock (_opened)
        {
            return _opened.TryGetValue(deviceIndex, out var opened) && !opened;
        }
    }

    public IReadOnlyList<string> ReadAvailableDeviceNames()
    {
        // Empty until InitializeAsync has run its open pass.
        if (!_initialized) return [];

        return ReadOpenableNames();
    }

    private List<string> ReadOpenableNames()
    {
        var names = new List<string>();
        var count = _bass.DeviceCount();

        for (var index = 1; index < count; index++)
        {
            var entry = _bass.Entry(index);

            if (entry is null || !entry.IsEnabled || IsAlias(entry) || DidNotOpen(index))
            {
                continue;
            }
            names.Add(entry.Name);
        }

        return names;
    }

    // Aliases of the default output, listed only while some other device can be opened.
    public IReadOnlyList<string> ReadDefaultAliases()
    {
        if (!_initialized || _route is null) return [];

        var aliases = new List<string>();
        var openableOtherDevice = false;
        var count = _bass.DeviceCount();

        for (var index = 1; index < count; index++)
        {
            var entry = _bass.Entry(index);

            if (entry is null || !entry.IsEnabled) continue;

            if (IsAlias(entry))
            {
                aliases.Add(entry.Name);
            }
            else if (!DidNotOpen(index))
            {
                openableOtherDevice = true;
            }
        }
        // Aliases count only beside a non-alias device not marked failed. If the default failed to
        // open and no other device remains, nothing is returned.
        return openableOtherDevice ? aliases : [];
    }

    public IReadOnlyList<SoundDeviceInfo> GetSoundDevices()
    {
        // Not cached while uninitialized, so a call after InitializeAsync still enumerates.
        if (_cachedDevices != null) return _cachedDevices;

        var devices = new System.Collections.Generic.List<SoundDeviceInfo>();

        if (!_initialized)
        {
            _logger.LogWarning("[BASS] Cannot enumerate devices - library not initialized");
            return devices;
        }

        var aliases = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

        try
        {
            Enumerate(devices, aliases);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[BASS] Failed to enumerate sound devices");
        }
        _aliases = aliases;
        _cachedDevices = devices;
        return devices;
    }

    private void Enumerate(System.Collections.Generic.List<SoundDeviceInfo> devices, System.Collections.Generic.HashSet<string> aliases)
    {
        var count = _bass.DeviceCount();

        _logger.LogInformation("[BASS] Enumerating {Count} audio device(s)", count);

        // Start from 1 to skip the synthetic "No sound" device at index 0.
        for (var index = 1; index < count; index++)
        {
            var entry = _bass.Entry(index);

            if (entry is null || !entry.IsEnabled) continue;

            if (IsAlias(entry))
            {
                aliases.Add(entry.Name);
                _logger.LogInformation("[BASS] Device {Index}: '{Name}' - a stream of the default output, plays on it", index, entry.Name);

                continue;
            }

            // Checked after the alias test: an alias name is collected even when its index failed
            // to open.
            if (DidNotOpen(index)) continue;

            // OutputOf selects the device, so after enumeration the last listed device is current.
            var output = _bass.OutputOf(index);

            if (output is not { } started)
            {
                // BASS_SetDevice refuses the device now: flip the opened flag so the
                // next enumeration also skips it.
                Record(index, false);
                _logger.LogWarning(DeviceNotOpenedEvent, "[BASS] Device {Index} '{Name}' is not open - left out of the device list", index, entry.Name);
                continue;
            }

            // With a route, every listed entry is the default output, so its channel count comes
            // from the route rather than from BASS.
            var channels = _route is null ? started.Speakers : MediaChannels();

            devices.Add(new SoundDeviceInfo(index, entry.Name, entry.Driver, channels, entry.IsDefault, true, started.SamplingRate));
            _logger.LogInformation("[BASS] Device {Index}: '{Name}' - {Speakers} speakers, {Rate}Hz, default={Default}, loopback={Loopback}",
                                   index, entry.Name, channels, started.SamplingRate, entry.IsDefault, entry.IsLoopback);
        }
    }

    // The media output's channel count as the platform reports it, or a media
    // output's worth when it reports none.
    private int MediaChannels()
    {
        int? channels = null;

        try
        {
            channels = _route!.ReadChannelCount();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[BASS] Reading the media output's channel count failed");
        }

        // Null, zero, a negative count or a thrown read all fall back to 2.
        if (channels is > 0) return channels.Value;

        _logger.LogWarning(MediaChannelsUnknownEvent,
            "[BASS] The platform did not tell the media output's channel count - listed as {Channels} (stereo)", UnknownMediaChannels);

        return UnknownMediaChannels;
    }

    public int GetDeviceIndex(string? deviceName, bool fallbackToDefault = true)
    {
        // Before the first enumeration, every name gives the default index (1) or -1.
        if (_cachedDevices == null)
        {
            return fallbackToDefault ? GetDefaultDeviceIndex() : -1;
        }

        if (string.IsNullOrEmpty(deviceName))
        {
            // An empty name with no fallback gives -1 only when the list is empty. Otherwise it
            // still gives the default.
            return !fallbackToDefault && _cachedDevices.Count <= 0
                ? -1
                : GetDefaultDeviceIndex();
        }
        var match = _cachedDevices.FirstOrDefault(d => d.Name.Equals(deviceName, StringComparison.OrdinalIgnoreCase));

        if (match is not null) return match.DeviceIndex;

        // A name that is a stream of the default output resolves to the default device.
        if (_cachedDevices.Count > 0 && _aliases.Contains(deviceName))
        {
            return GetDefaultDeviceIndex();
        }

        return fallbackToDefault ? GetDefaultDeviceIndex() : -1;
    }

    public bool SelectDevice(int deviceIndex)
    {
        if (_bass.Select(deviceIndex))
        {
            return true;
        }

        // Forget the device so the name resolves to a device that opens
        // (or to the platform's default) from now on.
        Record(deviceIndex, false);
        _logger.LogWarning(DeviceNotOpenedEvent, "[BASS] Device {Index} is not open - left out of the device list", deviceIndex);

        // Rebuild the list so the next activation sees it.
        RefreshDeviceList();

        return false;
    }

    public int GetSpeakerCount(int deviceIndex)
    {
        var device = _cachedDevices?.FirstOrDefault(d => d.DeviceIndex == deviceIndex);

        // An index that is not listed is reported as stereo.
        return device?.SpeakerCount ?? 2;
    }

    public bool InvalidateCache()
    {
        // Reopens first so devices that came back are marked open before the list is rebuilt.
        OpenDevices();

        return RefreshDeviceList();
    }

    // Replaces the cached list, holding the previous one if the refresh did not make it.
    private bool RefreshDeviceList()
    {
        if (!_initialized) return false;

        var devices = new System.Collections.Generic.List<SoundDeviceInfo>();
        var aliases = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);

        try
        {
            // Builds into fresh collections, so a throw leaves the previous list and aliases
            // untouched.
            Enumerate(devices, aliases);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "[BASS] Failed to enumerate sound devices, keeping the previous list");
            return false;
        }
        _aliases = aliases;
        _cachedDevices = devices;

        _logger.LogInformation("[BASS] Device cache invalidated - list replaced, {Count} device(s)", devices.Count);

        return true;
    }

    public bool IsDeviceAvailable(int deviceIndex)
    {
        // Index 0 ("No sound") and negative indexes are never available.
        if (deviceIndex < 1) return false;

        try
        {
            var entry = Bass.BASS_GetDeviceInfo(deviceIndex);

            return entry is not null && entry.IsEnabled;
        }
        catch
        {
            return false;
        }
    }

    public string GetDeviceTable()
    {
        try
        {
            var count = Bass.BASS_GetDeviceCount();
            var parts = new List<string>(count);

            for (var index = 1; index < count; index++)
            {
                var info = Bass.BASS_GetDeviceInfo(index);

                if (info is null) continue;
                // One entry per index, such as "3:Speakers:1:0" for index 3, enabled and not
                // default. Entries are joined with "|".
                parts.Add($"{index}:{info.name}:{(info.IsEnabled ? 1 : 0)}:{(info.IsDefault ? 1 : 0)}");
            }

            return string.Join("|", parts);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "[BASS] Device table read failed");
            return string.Empty;
        }
    }

    public bool TryReinitDevice(int deviceIndex)
    {
        if (deviceIndex < 1) return false;

        try
        {
            var entry = Bass.BASS_GetDeviceInfo(deviceIndex);

            if (entry is null || !entry.IsEnabled) return false;

            // Release BASS on the device first so it can be initialized again.
            var selected = Bass.BASS_SetDevice(deviceIndex);
            // BASS_Free releases the current device, which is why this index is selected first.
            if (selected) Bass.BASS_Free();

            if (!Bass.BASS_Init(deviceIndex, 44100, BASSInit.BASS_DEVICE_SPEAKERS, IntPtr.Zero))
            {
                var error = Bass.BASS_ErrorGetCode();

                // Already initialized: the device is open and usable.
                var opened = error == BASSError.BASS_ERROR_ALREADY;

                // ALREADY records the device as open, the same rule as OpenDevices.
                Record(deviceIndex, opened);

                if (opened) return true;

                _logger.LogWarning("[BASS] Re-init device {Index} '{Name}' failed: {Error}", deviceIndex, entry.name, error);

                return false;
            }

            Record(deviceIndex, true);
            _logger.LogInformation("[BASS] Device {Index} '{Name}' re-initialized successfully", deviceIndex, entry.name);

            // Rebuild the cached list with the re-opened device.
            RefreshDeviceList();

            return true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "[BASS] TryReinitDevice({Index}) failed", deviceIndex);
            return false;
        }
    }

    public int GetDefaultDeviceIndex()
    {
        var devices = _cachedDevices;

        // Index 1 is the first slot after "No sound".
        if (devices == null || devices.Count == 0) return 1; // Fallback to the first device after "No sound"

        var defaultDevice = devices.FirstOrDefault(d => d.IsDefault);

        // When no listed device is flagged default, the first listed one is used.
        return defaultDevice?.DeviceIndex ?? devices[0].DeviceIndex;
    }
}
